namespace Welvevex.Matchreporting.Client.Infrastructure.Settings
{
    /// <summary>
    /// A preference object that a preference manager keeps in browser storage.
    /// </summary>
    public interface IPreference
    {
    }
}
