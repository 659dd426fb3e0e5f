using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Welvevex.Matchreporting.Application.Responses.Audit;
using Welvevex.Matchreporting.Application.Wrapper;
using Welvevex.Matchreporting.Client.Infrastructure.Extensions;
using Welvevex.Matchreporting.Client.Infrastructure.Routes;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Audit
{
    /// <summary>
    /// Reads the signed-in user's audit trail and its export from the API.
    /// </summary>
    public class AuditManager : IAuditManager
    {
        private readonly HttpClient _httpClient;
        private readonly JsonSerializerOptions _options;

        public AuditManager(HttpClient httpClient, JsonSerializerOptions options)
        {
            _httpClient = httpClient;
            _options = options;
        }

        public async Task<IResult<IEnumerable<AuditResponse>>> GetCurrentUserTrailsAsync()
        {
            var response = await _httpClient.GetAsync(AuditEndpoint.GetCurrentUserTrails);
            return await response.ToResult<IEnumerable<AuditResponse>>(_options);
        }

        /// <summary>
        /// Returns the exported trail as the server sends it, or null when the result failed.
        /// </summary>
        public async Task<string> DownloadFileAsync()
        {
            var response = await (await _httpClient.GetAsync(AuditEndpoint.DownloadFile)).ToResult<string>(_options);
            return response.Succeeded ? response.Data : null!;
        }
    }
}
