/*
 * Contract for starting the download of one item identified by a Guid, cancellable through an
 * optional token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Clubcenter
{
    public interface IDownloadItemManager : IManager
    {
        Task StartDownloadAsync(Guid downloadItemId, CancellationToken cancellationToken = default);
    }
}
