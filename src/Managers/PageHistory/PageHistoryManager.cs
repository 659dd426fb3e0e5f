using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Logging;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.PageHistory
{
    /// <summary>
    /// Manages the history of pages visited by a user.
    /// </summary>
    public class PageHistoryManager : IDisposable
    {
        // When the history size exceeds the max size configured, remove history to `MinHistorySize`
        private const int MinHistorySize = 256;
        /// <summary>
        /// History is trimmed once it holds 320 entries (256 + 64), back to 256. Trimming then
        /// happens once per 64 navigations, not on every one.
        /// </summary>
        private const int AdditionalHistorySize = 64;
        private readonly NavigationManager _navigationManager;
        private readonly List<string> _history;
        private readonly ILogger _logger;

        /// <summary>
        /// Initializes a new instance of <see cref="PageHistoryManager"/>
        /// </summary>
        /// <param name="navigationManager">The <see cref="NavigationManager"/> for navigation and location.</param>
        /// <param name="logger">The logger to use for debugging and logging.</param>
        public PageHistoryManager(NavigationManager navigationManager, ILogger<PageHistoryManager> logger)
        {
            _history = new List<string>();
            _navigationManager = navigationManager;
            _logger = logger;
            // Only navigations after construction are recorded. Dispose detaches this handler so
            // the NavigationManager stops holding this instance.
            _navigationManager.LocationChanged += OnLocationChanged;
        }

        /// <summary>
        /// Navigates to the specified URL.
        /// </summary>
        /// <param name="url">The URL to navigate to.</param>
        public void NavigateTo(string url)
        {
            _navigationManager.NavigateTo(url);
        }

        /// <summary>
        /// Gets the value indicating whether or not this page history manager can navigate back.
        /// </summary>
        public bool CanNavigateBack()
        {
            // Note: the first entry will always be the landing page
            return _history.Count > 1;
        }

        /// <summary>
        /// Navigates to the last visited page.
        /// </summary>
        public void NavigateBack()
        {
            if (!CanNavigateBack())
            {
                return;
            }

            // The last entry is the current page, so the previous page is the second to last. Both
            // are removed because navigating raises LocationChanged, which adds the target again.
            // Example: [A, B, C] becomes [A], then [A, B].
            var url = _history[^2];
            _history.RemoveRange(_history.Count - 2, 2);
            _logger.LogInformation("Returning to page {0} from history state.", url);
            _navigationManager.NavigateTo(url);
        }

        /// <summary>
        /// Peek history to see the last page, if any, without navigating to it.
        /// If there is no last page, returns null.
        /// </summary>
        /// <returns>The url of the last visited page, or null if none.</returns>
        public string? Peek()
        {
            return CanNavigateBack() ? _history[^2] : null;
        }

        private void OnLocationChanged(object? sender, LocationChangedEventArgs e)
        {
            EnsureSize();
            _history.Add(e.Location);
        }

        private void EnsureSize()
        {
            // Example: with 320 entries, the next navigation removes the 64 oldest entries before
            // adding one, leaving 257.
            if (_history.Count < MinHistorySize + AdditionalHistorySize)
            {
                return;
            }

            _history.RemoveRange(0, _history.Count - MinHistorySize);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _navigationManager.LocationChanged -= OnLocationChanged;
        }
    }
}
