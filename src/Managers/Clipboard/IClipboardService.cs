/*
 * Contract for copying a given text to the clipboard asynchronously.
 */
using System.Threading.Tasks;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Clipboard
{
    public interface IClipboardService : IManager
    {
        Task CopyToClipboardAsync(string text);
    }
}
