using System;

namespace Welvevex.Matchreporting.Client.Infrastructure.Settings
{
    /// <summary>
    /// The dashboard's last filter: a league with season and matchday, or a date range.
    /// </summary>
    public class DashboardFilterPreference : IPreference
    {
        public string? LeagueId { get; set; }

        public string? Season { get; set; }

        public int? Matchday { get; set; }

        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }
    }
}
