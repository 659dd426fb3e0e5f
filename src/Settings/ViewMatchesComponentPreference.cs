/*
 * Keeps the number of rows per page in the matches view, ten by default.
 */
namespace Welvevex.Matchreporting.Client.Infrastructure.Settings
{
    public class ViewMatchesComponentPreference : IPreference
    {
        public int RowsPerPage { get; set; } = 10;
    }
}
