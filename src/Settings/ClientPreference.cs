namespace Welvevex.Matchreporting.Client.Infrastructure.Settings
{
    /// <summary>
    /// The UI language and the dark mode state of the client.
    /// </summary>
    public class ClientPreference : IPreference
    {
        public bool IsDarkMode { get; set; }

        public string LanguageCode { get; set; } = "en-US";
    }
}
