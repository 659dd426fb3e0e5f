/*
 * Keeps the dashboard filter in browser session storage under one key, so it lasts only for the
 * tab's session. Every read goes through GetPreference, which falls back to a fresh default
 * preference when nothing is stored. Each save reads the current value, changes it and writes the
 * whole object back. The two SaveQuery overloads keep the filter in one mode at a time: a league
 * filter clears the date range, and a date range clears the league fields.
 */
using System.Threading.Tasks;
using Blazored.SessionStorage;
using Microsoft.Extensions.Localization;
using Welvevex.Matchreporting.Client.Infrastructure.Settings;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Preferences
{
    public class DashboardFilterPreferenceManager : IDashboardFilterPreferenceManager
    {
        private readonly ISessionStorageService _sessionStorage;
        private readonly IStringLocalizer<DashboardFilterPreferenceManager> _localizer;

        public DashboardFilterPreferenceManager(ISessionStorageService sessionStorage, IStringLocalizer<DashboardFilterPreferenceManager> localizer)
        {
            _sessionStorage = sessionStorage;
            _localizer = localizer;
        }

        public async Task<(System.DateTime? FromDate, System.DateTime? ToDate)> GetDateRangeSettings()
        {
            if (await GetPreference() is DashboardFilterPreference preference)
            {
                return (preference.FromDate, preference.ToDate);
            }
            else
            {
                throw new System.NullReferenceException("DashboardFilterPreference was null.");
            }
        }

        public async Task<(string LeagueId, string Season, int? Matchday)> GetLeagueFilterSettings()
        {
            if (await GetPreference() is DashboardFilterPreference preference)
            {
                return (preference.LeagueId, preference.Season, preference.Matchday);
            }
            else
            {
                throw new System.NullReferenceException("DashboardFilterPreference was null.");
            }
        }

        /// <summary>
        /// Example: saving league "L1", season "S" and matchday 3 stores those three and sets
        /// FromDate and ToDate to null, so a later GetDateRangeSettings returns (null, null).
        /// </summary>
        public async Task SaveQuery(string leagueId, string season, int? matchday)
        {
            if (await GetPreference() is DashboardFilterPreference preference)
            {
                preference.LeagueId = leagueId;
                preference.Season = season;
                preference.Matchday = matchday;
                preference.FromDate = null;
                preference.ToDate = null;
                await SetPreference(preference);
            }
        }

        public async Task SaveQuery(System.DateTime? fromDate, System.DateTime? toDate)
        {
            if (await GetPreference() is DashboardFilterPreference preference)
            {
                preference.LeagueId = null;
                preference.Season = null;
                preference.Matchday = null;
                preference.FromDate = fromDate;
                preference.ToDate = toDate;
                await SetPreference(preference);
            }
        }

        public async Task<IPreference> GetPreference()
        {
            // The key must match the one in SetPreference. When no item is stored, the ?? supplies
            // a new default object instead of null.
            return await _sessionStorage.GetItemAsync<DashboardFilterPreference>("dashboardFilterPreference") ?? new DashboardFilterPreference();
        }

        public async Task SetPreference(IPreference preference)
        {
            // The as cast writes null when given any preference type other than
            // DashboardFilterPreference.
            await _sessionStorage.SetItemAsync("dashboardFilterPreference", preference as DashboardFilterPreference);
        }
    }
}
