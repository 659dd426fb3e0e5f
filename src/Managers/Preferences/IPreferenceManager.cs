using Welvevex.Matchreporting.Client.Infrastructure.Settings;
using System.Threading.Tasks;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Preferences
{
    /// <summary>
    /// Base contract that stores and loads a single preference object. Derived managers add typed
    /// accessors on top of it.
    /// </summary>
    public interface IPreferenceManager
    {
        // Sets the preference in the storage medium.
        Task SetPreference(IPreference preference);

        // Gets the preference from the underlying storage medium.
        Task<IPreference> GetPreference();
    }
}
