/*
 * Stores the matches view's rows-per-page choice in browser local storage, so it survives closing
 * the browser. GetPreference reads the stored object or a new default, and SetRowsPerPage reads,
 * changes and writes back the whole preference object.
 */
using System;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.Extensions.Localization;
using Welvevex.Matchreporting.Client.Infrastructure.Settings;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Preferences
{
    public class ViewMatchesComponentPreferenceManager : IViewMatchesComponentPreferenceManager
    {
        private readonly ILocalStorageService _localStorageService;
        private readonly IStringLocalizer<ViewMatchesComponentPreferenceManager> _localizer;

        public ViewMatchesComponentPreferenceManager(ILocalStorageService localStorageService, IStringLocalizer<ViewMatchesComponentPreferenceManager> localizer)
        {
            _localStorageService = localStorageService;
            _localizer = localizer;
        }

        public async Task<int> GetRowsPerPage()
        {
            if (await GetPreference() is ViewMatchesComponentPreference preference)
            {
                return preference.RowsPerPage;
            }
            else
            {
                throw new NullReferenceException("ViewMatchesComponentPreference was null.");
            }
        }

        /// <summary>
        /// The read-modify-write keeps the other fields of the stored preference. Any int,
        /// including zero, is stored as given.
        /// </summary>
        public async Task SetRowsPerPage(int rowsPerPage)
        {
            if (await GetPreference() is ViewMatchesComponentPreference preference)
            {
                preference.RowsPerPage = rowsPerPage;
                await SetPreference(preference);
            }
            else
            {
                throw new NullReferenceException("ViewMatchesComponentPreference was null.");
            }
        }

        public async Task<IPreference> GetPreference()
        {
            // This key is shared with SetPreference and must stay spelled exactly as it is.
            // Otherwise values saved earlier would no longer be found, and the default would be
            // returned.
            return await _localStorageService.GetItemAsync<ViewMatchesComponentPreference>("viewMatcheComponentPreference") ?? new ViewMatchesComponentPreference();
        }

        public async Task SetPreference(IPreference preference)
        {
            await _localStorageService.SetItemAsync("viewMatcheComponentPreference", preference as ViewMatchesComponentPreference);
        }
    }
}
