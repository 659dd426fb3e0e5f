/*
 * Extends the generic preference contract with display settings: changing the language by code,
 * reading the current MudBlazor theme, and toggling dark mode with a boolean result.
 */
using Welvevex.Matchreporting.Application.Wrapper;
using System.Threading.Tasks;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Preferences
{
    public interface IClientPreferenceManager : IPreferenceManager
    {
        Task<IResult> ChangeLanguageAsync(string languageCode);

        Task<MudBlazor.MudTheme> GetCurrentThemeAsync();

        Task<bool> ToggleDarkModeAsync();
    }
}
