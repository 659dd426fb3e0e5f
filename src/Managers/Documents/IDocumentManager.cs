/*
 * Contract for per-match document downloads: a match overview and separate indictments for the
 * home and away team, each taking a match id, a filename and an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Documents
{
    public interface IDocumentManager : IManager
    {
        Task DownloadMatchoverviewAsStream(int matchId, string filename, CancellationToken cancellationToken = default);

        Task DownloadIndictmentHomeTeamAsStream(int matchId, string filename, CancellationToken cancellationToken = default);

        Task DownloadIndictmentAwayTeamAsStream(int matchId, string filename, CancellationToken cancellationToken = default);
    }
}
