/*
 * Extends the preference contract with a rows-per-page count for the matches view, which can be
 * read and set.
 */
using System.Threading.Tasks;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Preferences
{
    public interface IViewMatchesComponentPreferenceManager : IPreferenceManager
    {
        Task<int> GetRowsPerPage();

        Task SetRowsPerPage(int rowsPerPage);
    }
}
