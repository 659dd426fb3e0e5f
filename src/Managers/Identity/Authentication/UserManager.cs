/*
 * Fetches the current user's permissions from the server over the injected HttpClient. It can
 * return them as a flat set of claims or as the access permissions for one report. Both methods
 * send a GET to a route from UserEndpoint and turn the response into a result using the shared
 * serializer options. They return null when that result did not succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Welvevex.Matchreporting.Client.Infrastructure.Extensions;
using Welvevex.Matchreporting.Client.Infrastructure.Routes;
using Welvevex.Matchreporting.Shared.Requests.Identity;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Identity.Authentication
{
    public class UserManager : IUserManager
    {
        private readonly HttpClient _httpClient;
        private readonly JsonSerializerOptions _options;

        public UserManager(HttpClient httpClient, JsonSerializerOptions options)
        {
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            _options = options;
        }


        public async Task<IEnumerable<Claim>?> GetAccessClaims(CancellationToken cancellationToken = default)
        {
            var response = await (await _httpClient.GetAsync(UserEndpoint.Get, cancellationToken)).ToResult<IEnumerable<PermissionResponseItem>>(_options);

            if (!response.Succeeded)
                return null;
            
            // Each permission item becomes a Claim with its Type and Value. ToArray builds the
            // list once, so callers do not re-run the projection on each enumeration.
            return response.Data.Select(p => new Claim(p.Type, p.Value)).ToArray();
        }

        public async Task<ReportAccessPermissions?> GetAccessFor(Guid reportId, CancellationToken cancellationToken = default)
        {
            var response = await (await _httpClient.GetAsync(UserEndpoint.GetAccess(reportId), cancellationToken)).ToResult<ReportAccessPermissions>(_options);

            if (!response.Succeeded)
                return null;
            
            return response.Data;
        }
    }
}
