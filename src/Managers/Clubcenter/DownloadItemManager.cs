/*
 * Starts a browser download of a Clubcenter item in two steps. It first asks the API for an access
 * token for the item, then opens the download address that carries the token in a new browser tab.
 */
using Microsoft.JSInterop;
using Welvevex.Matchreporting.Application.Wrapper;
using Welvevex.Matchreporting.Client.Infrastructure.Extensions;
using Welvevex.Matchreporting.Client.Infrastructure.Routes;
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Clubcenter;

public class DownloadItemManager : IDownloadItemManager
{
    private readonly HttpClient _httpClient;
    private readonly JsonSerializerOptions _options;
    private readonly IJSRuntime _jsRuntime;

    public DownloadItemManager(HttpClient httpClient, JsonSerializerOptions options, IJSRuntime jsRuntime)
    {
        _httpClient = httpClient;
        _options = options;
        _jsRuntime = jsRuntime;
    }

    public async Task StartDownloadAsync(Guid downloadItemId, CancellationToken cancellationToken)
    {
        // The POST has no body; the item id in the address alone selects which item the token is
        // for.
        var accessTokenResponse = await _httpClient.PostAsync(ClubcenterEndpoint.GetAccessTokenEndpoint(downloadItemId), null, cancellationToken);
        var tokenResult = await accessTokenResponse.ToResult<string>(_options);

        // A failed token request ends the method quietly, with no download and no exception.
        if (!tokenResult.Succeeded)
        {
            return;
        }

        // This calls window.open with the target _blank, so the browser fetches the file in a new
        // tab.
        await _jsRuntime.InvokeAsync<object>("open", ClubcenterEndpoint.GetDownloadEndpoint(downloadItemId, tokenResult.Data!), "_blank");
    }
}
