/*
 * Extends the preference contract with dashboard filters held as two independent groups, league,
 * season and optional matchday, and an optional date range, each with its own getter and SaveQuery
 * overload.
 */
using Welvevex.Matchreporting.Client.Infrastructure.Settings;
using System;
using System.Threading.Tasks;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Preferences
{
    public interface IDashboardFilterPreferenceManager : IPreferenceManager
    {
        Task<(string LeagueId, string Season, int? Matchday)> GetLeagueFilterSettings();

        Task<(DateTime? FromDate, DateTime? ToDate)> GetDateRangeSettings();

        Task SaveQuery(string leagueId, string season, int? matchday);

        Task SaveQuery(DateTime? fromDate, DateTime? toDate);
    }
}
