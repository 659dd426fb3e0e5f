/*
 * Declares the client contract for audit data: the current user's audit trail entries wrapped in a
 * result, and a download call returning a string.
 */
using Welvevex.Matchreporting.Application.Responses.Audit;
using Welvevex.Matchreporting.Application.Wrapper;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Audit
{
    public interface IAuditManager : IManager
    {
        Task<IResult<IEnumerable<AuditResponse>>> GetCurrentUserTrailsAsync();

        Task<string> DownloadFileAsync();
    }
}
