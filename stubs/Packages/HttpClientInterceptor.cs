// Stand-in for the Toolbelt.Blazor.HttpClientInterceptor package, which no registry here serves:
// a message handler of an HttpClient that raises BeforeSendAsync before each request it sends.
namespace Toolbelt.Blazor;

public delegate Task HttpClientInterceptorEventHandler(object sender, HttpClientInterceptorEventArgs e);

public class HttpClientInterceptorEventArgs : EventArgs
{
    public HttpClientInterceptorEventArgs(HttpRequestMessage request)
    {
        Request = request;
    }

    public HttpRequestMessage Request { get; }
}

public class HttpClientInterceptor : DelegatingHandler
{
    public HttpClientInterceptor(HttpMessageHandler innerHandler) : base(innerHandler)
    {
    }

    public event HttpClientInterceptorEventHandler? BeforeSendAsync;

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var args = new HttpClientInterceptorEventArgs(request);
        foreach (var handler in BeforeSendAsync?.GetInvocationList().Cast<HttpClientInterceptorEventHandler>() ?? [])
        {
            await handler(this, args);
        }

        return await base.SendAsync(request, cancellationToken);
    }
}
