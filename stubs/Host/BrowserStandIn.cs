// Stand-in for the browser that a Blazor WebAssembly host supplies: does for each JavaScript
// identifier that the library and Blazored.LocalStorage invoke what the browser would, keeping
// storage, the clipboard and downloaded files where they can be read afterwards.
using Microsoft.JSInterop;

namespace Stubs.Host;

public class BrowserStandIn : IJSRuntime
{
    private readonly Dictionary<string, Dictionary<string, string>> _storage = new() { ["localStorage"] = new(), ["sessionStorage"] = new() };
    private readonly HttpClient _httpClient;

    /// <param name="httpClient">The browser's own fetch, without the app's bearer credential.</param>
    public BrowserStandIn(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public string? Clipboard { get; private set; }

    /// <summary>
    /// Saved files by name, as the browser's download folder would hold them.
    /// </summary>
    public Dictionary<string, byte[]> Downloads { get; } = new();

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args) =>
        InvokeAsync<TValue>(identifier, CancellationToken.None, args);

    public async ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args)
    {
        args ??= [];
        object? result = null;
        var parts = identifier.Split('.');
        switch (identifier)
        {
            case "localStorage.getItem" or "sessionStorage.getItem":
                result = _storage[parts[0]].GetValueOrDefault((string)args[0]!);
                break;
            case "localStorage.setItem" or "sessionStorage.setItem":
                _storage[parts[0]][(string)args[0]!] = (string)args[1]!;
                break;
            case "localStorage.removeItem" or "sessionStorage.removeItem":
                _storage[parts[0]].Remove((string)args[0]!);
                break;
            case "navigator.clipboard.writeText":
                Clipboard = (string)args[0]!;
                break;
            case "open":
                // A new tab on the link: the browser saves what it serves under the name it gives.
                using (var response = await _httpClient.GetAsync((string)args[0]!, cancellationToken))
                {
                    response.EnsureSuccessStatusCode();
                    Downloads[response.Content.Headers.ContentDisposition?.FileNameStar ?? response.Content.Headers.ContentDisposition?.FileName ?? (string)args[0]!] =
                        await response.Content.ReadAsByteArrayAsync(cancellationToken);
                }

                break;
            case "downloadFileFromStream":
                using (var memory = new MemoryStream())
                {
                    await ((DotNetStreamReference)args[1]!).Stream.CopyToAsync(memory, cancellationToken);
                    Downloads[(string)args[0]!] = memory.ToArray();
                }

                break;
            case "triggerFileDownload":
                Downloads[(string)args[0]!] = await _httpClient.GetByteArrayAsync((string)args[1]!, cancellationToken);
                break;
            default:
                throw new JSException($"Could not find '{identifier}'.");
        }

        return (TValue)result!;
    }
}
