/*
 * Prepares the shared environment once for every class in the "host" collection. It walks up from
 * the test output folder to the folder holding package.json, starts the local azurite-blob script
 * on a free port, and polls that port until it accepts TCP connections. Only then does it start
 * ServerApp against that blob endpoint. Host builds a new service provider for each call, pointed
 * at ServerAddress with the chosen token, so hosts never share singletons such as the browser,
 * snackbar or preferences. TestHostExtensions adds a helper that creates a published report
 * through an admin host.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using MediatR;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using MudBlazor;
using Stubs.Host;
using Stubs.Server;
using Welvevex.Matchreporting.Client.Infrastructure.Extensions;
using Welvevex.Matchreporting.Client.Infrastructure.Managers.Interceptors;

namespace Welvevex.Matchreporting.Client.Infrastructure.Tests;

/// <summary>
/// Starts Azurite and the server stand-in on free loopback ports, and builds hosts as the app does.
/// </summary>
public sealed class HostFixture : IAsyncLifetime
{
    /// <summary>
    /// Both fields are set in InitializeAsync, and DisposeAsync relies on it having run.
    /// </summary>
    private Process? _azurite;
    private WebApplication? _server;

    public string ServerAddress { get; private set; } = "";

    public async Task InitializeAsync()
    {
        var root = AppContext.BaseDirectory;
        // Each pass moves one folder up from the build output until it reaches the folder that
        // holds package.json and node_modules.
        while (!File.Exists(Path.Combine(root, "package.json")))
        {
            root = Path.GetDirectoryName(root)!;
        }

        var blobPort = FreePort();
        // In-memory persistence means no blob data outlives the process.
        _azurite = Process.Start(new ProcessStartInfo(Path.Combine(root, "node_modules", ".bin", "azurite-blob"),
            $"--inMemoryPersistence --skipApiVersionCheck --disableTelemetry --blobHost 127.0.0.1 --blobPort {blobPort}") { RedirectStandardOutput = true });
        // Up to 100 refused connections are retried 200 ms apart, about 20 seconds; after that the
        // filter no longer matches and the SocketException fails initialization.
        for (var tries = 0; ; tries++)
        {
            try
            {
                using var client = new TcpClient();
                await client.ConnectAsync(IPAddress.Loopback, blobPort);
                break;
            }
            catch (SocketException) when (tries < 100)
            {
                await Task.Delay(200);
            }
        }

        ServerAddress = $"http://127.0.0.1:{FreePort()}/";
        // The blob endpoint ends in devstoreaccount1, the account path Azurite serves by default.
        _server = ServerApp.Create([$"--Urls={ServerAddress}", $"--Azurite:BlobEndpoint=http://127.0.0.1:{blobPort}/devstoreaccount1"]);
        await _server.StartAsync();
    }

    /// <summary>
    /// Without a token the host acts as the administrator.
    /// </summary>
    public TestHost Host(string token = "admin-token")
    {
        var settings = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["Server:BaseAddress"] = ServerAddress,
            ["Host:AccessToken"] = token
        }).Build();
        var services = new ServiceCollection().AddHostStandIns(settings).AddApplicationLayer().BuildServiceProvider();
        var interceptor = services.GetRequiredService<IHttpInterceptorManager>();
        // The interceptor is registered before the host is handed out, so every request from a
        // fresh host already goes through it.
        interceptor.RegisterEvent();
        return new TestHost(services, interceptor);
    }

    public async Task DisposeAsync()
    {
        await _server!.StopAsync();
        // Passing true ends the whole process tree, including anything the azurite-blob script
        // started.
        _azurite!.Kill(true);
    }

    /// <summary>
    /// Binding to port 0 lets the operating system pick a free loopback port, which is read and
    /// released when the listener is disposed.
    /// </summary>
    private static int FreePort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }
}

/// <summary>
/// Every property resolves again from Services on each access.
/// </summary>
public record TestHost(IServiceProvider Services, IHttpInterceptorManager Interceptor)
{
    public IMediator Mediator => Services.GetRequiredService<IMediator>();

    /// <summary>
    /// The cast only works while the host registers BrowserStandIn as its IJSRuntime.
    /// </summary>
    public BrowserStandIn Browser => (BrowserStandIn)Services.GetRequiredService<IJSRuntime>();

    public IEnumerable<string> SnackbarMessages => Services.GetRequiredService<ISnackbar>().ShownSnackbars.Select(s => s.Message);

    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();
}

/// <summary>
/// xUnit creates one HostFixture for all classes in this collection and does not run those classes
/// in parallel.
/// </summary>
[CollectionDefinition("host")]
public class HostCollection : ICollectionFixture<HostFixture>
{
}

public static class TestHostExtensions
{
    /// <summary>
    /// As an administrator: a published report on the match, with one question per text.
    /// </summary>
    public static async Task<(Guid ReportId, List<Application.Features.Reporting.Models.QuestionModel> Questions)> CreatePublishedReportAsync(this TestHost admin, string title, int matchId, params string[] questions)
    {
        // Each question text gets a new Guid, and the list is returned so callers can address the
        // questions by id.
        var form = questions.Select(q => new Application.Features.Reporting.Models.QuestionModel(Guid.NewGuid(), q)).ToList();
        var created = await admin.Mediator.Send(new Application.Features.Administration.Reports.Commands.CreateReportFromFormCommand(title, matchId, form));
        // The publish result is asserted so a report that fails to publish stops the test here.
        Assert.True((await admin.Mediator.Send(new Application.Features.Administration.Reports.Commands.PublishReportCommand(created.Data))).Succeeded);
        return (created.Data, form);
    }
}
