/*
 * Hooks a handler onto the Toolbelt HttpClientInterceptor's BeforeSendAsync event. Before each
 * request goes out, the handler asks the access token provider for a token and reads the stored
 * client preference. RegisterEvent must run before requests need the headers, as the example host
 * does at start, and DisposeEvent removes the handler again. Calling RegisterEvent twice adds the
 * handler twice, so it would then run twice per request.
 */
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Toolbelt.Blazor;
using Welvevex.Matchreporting.Client.Infrastructure.Managers.Preferences;
using Welvevex.Matchreporting.Client.Infrastructure.Settings;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Interceptors
{
    /// <summary>
    /// Adds the signed-in user's bearer credential and the client language to every request of the
    /// intercepted HttpClient.
    /// </summary>
    public class HttpInterceptorManager : IHttpInterceptorManager
    {
        private readonly HttpClientInterceptor _interceptor;
        private readonly IAccessTokenProvider _tokenProvider;
        private readonly ClientPreferenceManager _clientPreferenceManager;

        public HttpInterceptorManager(HttpClientInterceptor interceptor, IAccessTokenProvider tokenProvider, ClientPreferenceManager clientPreferenceManager)
        {
            _interceptor = interceptor;
            _tokenProvider = tokenProvider;
            _clientPreferenceManager = clientPreferenceManager;
        }

        public void RegisterEvent() => _interceptor.BeforeSendAsync += InterceptBeforeHttpAsync;

        public async Task InterceptBeforeHttpAsync(object sender, HttpClientInterceptorEventArgs e)
        {
            var tokenResult = await _tokenProvider.RequestAccessToken();
            // When no token can be obtained, TryGetToken returns false and this step sets no
            // Authorization header.
            if (tokenResult.TryGetToken(out var token))
            {
                e.Request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.Value);
            }

            // The pattern match skips the language header when the preference is not a
            // ClientPreference.
            if (await _clientPreferenceManager.GetPreference() is ClientPreference preference)
            {
                // Clearing first leaves exactly one language in Accept-Language instead of adding
                // to values the request already has.
                e.Request.Headers.AcceptLanguage.Clear();
                e.Request.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue(preference.LanguageCode));
            }
        }

        /// <summary>
        /// Removes the same method delegate that RegisterEvent added; removing a handler that was
        /// never added has no effect.
        /// </summary>
        public void DisposeEvent() => _interceptor.BeforeSendAsync -= InterceptBeforeHttpAsync;
    }
}
