/*
 * Copies text to the browser clipboard through the JavaScript Clipboard API, then confirms the
 * copy with a snackbar.
 */
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using System.Threading.Tasks;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Clipboard
{
    public class ClipboardService : IClipboardService
    {
        private readonly IJSRuntime _jsRuntime;
        private readonly IStringLocalizer<ClipboardService> _localizer;
        private readonly ISnackbar _snackbar;

        public ClipboardService(IJSRuntime jsRuntime, IStringLocalizer<ClipboardService> localizer, ISnackbar snackbar)
        {
            _jsRuntime = jsRuntime;
            _localizer = localizer;
            _snackbar = snackbar;
        }

        public async Task CopyToClipboardAsync(string text)
        {
            await _jsRuntime.InvokeVoidAsync("navigator.clipboard.writeText", text);
            // This runs only after the awaited write completes, so a failing clipboard call throws
            // before any confirmation. The text fills the {0} slot of the localized template.
            _snackbar.Add(string.Format(_localizer["{0} was copied to clipboard."], text));
        }
    }
}
