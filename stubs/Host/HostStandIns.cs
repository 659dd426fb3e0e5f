// Stand-ins for what a Blazor WebAssembly host supplies besides the browser: navigation, the
// signed-in user's access token and picked files; and the registration that does the host's part.
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using MudBlazor.Services;
using Toolbelt.Blazor;
using Welvevex.Matchreporting.Client.Infrastructure.Managers.Files;

namespace Stubs.Host;

public class NavigationStandIn : NavigationManager
{
    public NavigationStandIn(string baseUri)
    {
        Initialize(baseUri, baseUri);
    }

    protected override void NavigateToCore(string uri, NavigationOptions options)
    {
        Uri = ToAbsoluteUri(uri).ToString();
        NotifyLocationChanged(false);
    }
}

/// <summary>
/// Hands out the access token of the seeded user that the settings name.
/// </summary>
public class AccessTokenProviderStandIn : IAccessTokenProvider
{
    private readonly string _token;

    public AccessTokenProviderStandIn(string token)
    {
        _token = token;
    }

    public ValueTask<AccessTokenResult> RequestAccessToken() =>
        new(new AccessTokenResult(AccessTokenResultStatus.Success, new AccessToken { Value = _token, Expires = DateTimeOffset.UtcNow.AddHours(1), GrantedScopes = [] }, null, null));

    public ValueTask<AccessTokenResult> RequestAccessToken(AccessTokenRequestOptions options) => RequestAccessToken();
}

/// <summary>
/// A file the user picked, over its bytes; like the browser's, it refuses to open above the allowed size.
/// </summary>
public class BrowserFileStandIn : IBrowserFile
{
    private readonly byte[] _content;

    public BrowserFileStandIn(string name, string contentType, byte[] content)
    {
        (Name, ContentType, _content) = (name, contentType, content);
    }

    public string Name { get; }

    public DateTimeOffset LastModified { get; } = DateTimeOffset.UtcNow;

    public long Size => _content.LongLength;

    public string ContentType { get; }

    public Stream OpenReadStream(long maxAllowedSize = 512000, CancellationToken cancellationToken = default) => Size > maxAllowedSize
        ? throw new IOException($"Supplied file with size {Size} bytes exceeds the maximum of {maxAllowedSize} bytes.")
        : new MemoryStream(_content, false);
}

public static class HostServiceCollectionExtensions
{
    /// <summary>
    /// Does the host's part before AddApplicationLayer: the browser, navigation and sign-in
    /// stand-ins, MudBlazor, localization, logging, browser storage, and an HttpClient through the
    /// interceptor whose base address is the setting Server:BaseAddress. Host:AccessToken names
    /// the signed-in user's token.
    /// </summary>
    public static IServiceCollection AddHostStandIns(this IServiceCollection services, IConfiguration settings)
    {
        var serverAddress = new Uri(settings["Server:BaseAddress"]!);
        services.AddSingleton<IJSRuntime>(new BrowserStandIn(new HttpClient { BaseAddress = serverAddress }));
        services.AddSingleton<NavigationManager>(new NavigationStandIn("http://localhost/"));
        services.AddSingleton<IAccessTokenProvider>(new AccessTokenProviderStandIn(settings["Host:AccessToken"]!));
        services.AddMudServices();
        services.AddLocalization();
        services.AddLogging();
        services.AddBlazoredLocalStorage();
        services.AddBlazoredSessionStorage();
        services.AddSingleton(new FileStorageManagerOptions(serverAddress.ToString()));
        services.AddSingleton(new HttpClientInterceptor(new HttpClientHandler()));
        services.AddScoped(sp => new HttpClient(sp.GetRequiredService<HttpClientInterceptor>(), false) { BaseAddress = serverAddress });
        return services;
    }
}
