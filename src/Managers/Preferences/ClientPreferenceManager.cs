/*
 * Reads and writes one ClientPreference object under the local storage key clientPreference. Each
 * change reads the stored object, or a new default when none is stored, changes one property and
 * writes the whole object back, so language and dark mode share one stored entry.
 * GetCurrentThemeAsync chooses between two fixed MudTheme instances by IsDarkMode.
 * HttpInterceptorManager reads the same preference for each request's language header.
 */
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Welvevex.Matchreporting.Application.Wrapper;
using Welvevex.Matchreporting.Client.Infrastructure.Settings;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Preferences
{
    /// <summary>
    /// Stores the language and dark mode in local storage, so they survive reloads and new tabs on
    /// the same origin.
    /// </summary>
    public class ClientPreferenceManager : IClientPreferenceManager
    {
        /// <summary>
        /// Static, so a single instance is created and shared by every manager.
        /// </summary>
        private static readonly MudTheme DefaultTheme = new();

        /// <summary>
        /// The dark colours are set on PaletteLight, so this theme overrides the light palette's
        /// colours instead of defining a dark palette.
        /// </summary>
        private static readonly MudTheme DarkTheme = new()
        {
            PaletteLight = new PaletteLight
            {
                Black = "#27272f",
                Background = "#32333d",
                Surface = "#373740",
                AppbarBackground = "#27272f",
                DrawerBackground = "#27272f",
                TextPrimary = "#ffffffb3",
                TextSecondary = "#ffffff80"
            }
        };

        private readonly ILocalStorageService _localStorageService;
        private readonly IStringLocalizer<ClientPreferenceManager> _localizer;

        public ClientPreferenceManager(ILocalStorageService localStorageService, IStringLocalizer<ClientPreferenceManager> localizer)
        {
            _localStorageService = localStorageService;
            _localizer = localizer;
        }

        public async Task<IResult> ChangeLanguageAsync(string languageCode)
        {
            // The cast holds because GetPreference returns a ClientPreference in every case,
            // either the stored one or a new one.
            var preference = (ClientPreference)await GetPreference();
            preference.LanguageCode = languageCode;
            await SetPreference(preference);
            // The message goes through the localizer, so it comes back in the current UI culture
            // when a translation exists.
            return Result.Success(_localizer["Client Language has been changed"]);
        }

        public async Task<MudTheme> GetCurrentThemeAsync()
        {
            return ((ClientPreference)await GetPreference()).IsDarkMode ? DarkTheme : DefaultTheme;
        }

        public async Task<bool> ToggleDarkModeAsync()
        {
            var preference = (ClientPreference)await GetPreference();
            // Flips the stored flag and returns the new value: a stored false becomes true, and it
            // is written before being returned.
            preference.IsDarkMode = !preference.IsDarkMode;
            await SetPreference(preference);
            return preference.IsDarkMode;
        }

        public async Task<IPreference> GetPreference()
        {
            // The ?? fallback turns a missing key into a new ClientPreference with default values,
            // so callers never get null.
            return await _localStorageService.GetItemAsync<ClientPreference>("clientPreference") ?? new ClientPreference();
        }

        public async Task SetPreference(IPreference preference)
        {
            // The as cast stores null when given an IPreference that is not a ClientPreference.
            await _localStorageService.SetItemAsync("clientPreference", preference as ClientPreference);
        }
    }
}
