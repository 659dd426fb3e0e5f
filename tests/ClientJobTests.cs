/*
 * Exercises the client's application layer against the running server. Each test asks the shared
 * HostFixture for a TestHost, whose token picks the signed-in user (admin-token when none is
 * given), then sends MediatR requests or calls managers resolved from that host. Results are
 * checked directly, and side effects are checked through the host's BrowserStandIn (downloads
 * keyed by file name, clipboard text) and its snackbar messages. All hosts talk to one server and
 * share its data, so tests that create data find it again by its id, and a second host with
 * another token shows the same data as another user sees it.
 */
using System.Text;
using System.Text.Json;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Welvevex.Matchreporting.Application.Features.Clubcenter.Commands;
using Welvevex.Matchreporting.Application.Features.Clubcenter.Queries;
using Welvevex.Matchreporting.Application.Features.Matchdata.Queries;
using ReportingQueries = Welvevex.Matchreporting.Application.Features.Reporting.Queries;
using Welvevex.Matchreporting.Application.Wrapper;
using Welvevex.Matchreporting.Client.Infrastructure.Exceptions;
using Welvevex.Matchreporting.Client.Infrastructure.Handlers;
using Welvevex.Matchreporting.Client.Infrastructure.Managers;
using Welvevex.Matchreporting.Client.Infrastructure.Managers.Audit;
using Welvevex.Matchreporting.Client.Infrastructure.Managers.Clipboard;
using Welvevex.Matchreporting.Client.Infrastructure.Managers.Clubcenter;
using Welvevex.Matchreporting.Client.Infrastructure.Managers.Documents;
using Welvevex.Matchreporting.Client.Infrastructure.Managers.Identity.Authentication;
using Welvevex.Matchreporting.Client.Infrastructure.Managers.PageHistory;
using Welvevex.Matchreporting.Client.Infrastructure.Managers.Preferences;
using Welvevex.Matchreporting.Shared.Requests.Identity;
using ReportCommands = Welvevex.Matchreporting.Application.Features.Administration.Reports.Commands;

namespace Welvevex.Matchreporting.Client.Infrastructure.Tests;

/// <summary>
/// Joining the "host" collection gives this class the single HostFixture instance that the other
/// collection members also use.
/// </summary>
[Collection("host")]
public class ClientJobTests
{
    private readonly HostFixture _fixture;

    public ClientJobTests(HostFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public void EveryRequestHasAHandlerAndEveryManagerResolves()
    {
        var services = _fixture.Host().Services;
        // Pairs every type in the IResult assembly that implements IRequest<T> with its T, so a
        // type with two IRequest<> interfaces yields two pairs and each needs its own handler.
        var requests = typeof(IResult).Assembly.GetTypes()
            .SelectMany(t => t.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IRequest<>)), (t, i) => (t, i.GetGenericArguments()[0]));
        // The closed IRequestHandler<TRequest, TResponse> is built at runtime for each pair, so a
        // request without a registered handler fails here rather than at its first use.
        Assert.All(requests, r => Assert.NotNull(services.GetService(typeof(IRequestHandler<,>).MakeGenericType(r.t, r.Item2))));
        // Single makes sure ErrorPipelineBehavior is registered exactly once in the pipeline of a
        // sample request, so a second registration is caught.
        Assert.Single(services.GetServices<IPipelineBehavior<GetMatchByIdQuery, IResult<GetMatchByIdResponse>>>().OfType<ErrorPipelineBehavior<GetMatchByIdQuery, IResult<GetMatchByIdResponse>>>());

        // Only exported interfaces that derive from IManager are counted, and IManager itself is
        // left out.
        var managers = typeof(IManager).Assembly.GetExportedTypes().Where(t => t.IsInterface && t != typeof(IManager) && typeof(IManager).IsAssignableFrom(t)).ToList();
        // The count is pinned, so adding or removing a manager interface makes this fail until the
        // number is changed with it.
        Assert.Equal(7, managers.Count);
        Assert.All(managers, m => Assert.NotNull(services.GetService(m)));
        // These managers are resolved by their concrete class, because the tests below ask for
        // them that way.
        Assert.All([typeof(ClientPreferenceManager), typeof(ViewMatchesComponentPreferenceManager), typeof(DashboardFilterPreferenceManager), typeof(PageHistoryManager)],
            t => Assert.NotNull(services.GetService(t)));
        // The registered serializer options must use camelCase, which matches the lower-case
        // property names in the server's JSON bodies.
        Assert.Equal(JsonNamingPolicy.CamelCase, services.GetRequiredService<JsonSerializerOptions>().PropertyNamingPolicy);
    }

    [Fact]
    public async Task ClubcenterDownloadItemsAndTheirOneOffDownload()
    {
        var host = _fixture.Host();
        // The item is limited to the Reporter role and declared as 5 bytes, the length of the
        // UTF-8 text "rules"; the stream is handed over as a factory rather than an open stream.
        var created = (await host.Mediator.Send(new CreateDownloadItemCommand("Club rules", "Regulations", "Season rules", ["Reporter"], "rules.txt", "text/plain", 5,
            () => new MemoryStream(Encoding.UTF8.GetBytes("rules"))))).Data;
        Assert.Equal((5L, "rules.txt"), (created.Size, created.Filename));
        // A reviewer-token host is expected not to list an item that is limited to the Reporter
        // role.
        var hidden = await _fixture.Host("reviewer-token").Mediator.Send(new GetDownloadItemsQuery());
        Assert.DoesNotContain(hidden.Data.SelectMany(c => c.Items), i => i.Id == created.Id);

        // Passing null as the fourth argument still lets the title change succeed.
        var changed = await host.Mediator.Send(new ChangeDownloadItemDetailsCommand(created.Id, "Club rules 2027", "Regulations", null, ["Reporter"]));
        Assert.Equal("Club rules 2027", changed.Data.Title);
        var bytes = Encoding.UTF8.GetBytes("new rules");
        // The size passed with the new content is its byte length, 9 for "new rules".
        Assert.True((await host.Mediator.Send(new UpdateDownloadItemFileCommand(created.Id, "rules-2027.txt", "text/plain", bytes.Length, () => new MemoryStream(bytes)))).Succeeded);
        var listed = await _fixture.Host("reporter-token").Mediator.Send(new GetDownloadItemsQuery());
        // A reporter sees the item under its category with the replacement file name, which shows
        // that the file update reached the server.
        Assert.Equal("rules-2027.txt", listed.Data.Single(c => c.Category == "Regulations").Items.Single(i => i.Id == created.Id).Filename);

        // The download is written to Browser.Downloads under the current file name, so the old
        // name "rules.txt" holds no entry.
        await host.Get<IDownloadItemManager>().StartDownloadAsync(created.Id);
        Assert.Equal(bytes, host.Browser.Downloads["rules-2027.txt"]);

        Assert.True((await host.Mediator.Send(new DeleteDownloadItemCommand(created.Id))).Succeeded);
        // The deleted id must be absent from every category of the admin's own listing.
        Assert.DoesNotContain((await host.Mediator.Send(new GetDownloadItemsQuery())).Data.SelectMany(c => c.Items), i => i.Id == created.Id);
    }

    [Fact]
    public async Task MatchdataPagesMatchesReadsOneAndPagesTournaments()
    {
        var mediator = _fixture.Host("reporter-token").Mediator;

        // With 3 rows per page the 4 seeded matches make 2 pages (4 / 3 rounded up), and "Date
        // desc" puts the newest ids first.
        var matches = await mediator.Send(new GetPagedMatchesQuery(1, 3, null, ["Date desc"], 1));
        Assert.Equal((4, 2), (matches.TotalCount, matches.TotalPages));
        Assert.Equal([104, 103, 102], matches.Data.Select(m => m.Id));
        var match = await mediator.Send(new GetMatchByIdQuery(301));
        Assert.Equal(("County Cup 2026", "Eastwick Athletic"), (match.Data.Tournament, match.Data.HomeTeam));
        // Searching "Premier" is expected to match two tournaments, with 4 and 1 matches in that
        // order.
        var tournaments = await mediator.Send(new GetPagedTournamentsQuery(1, 10, "Premier"));
        Assert.Equal([4, 1], tournaments.Data.Select(t => t.MatchCount));
    }

    [Fact]
    public async Task DownloadsTheMatchOverviewAndBothIndictments()
    {
        var host = _fixture.Host();
        var documents = host.Get<IDocumentManager>();

        // Each call stores the returned bytes in Browser.Downloads under the file name it was
        // given.
        await documents.DownloadMatchoverviewAsStream(302, "overview.txt");
        await documents.DownloadIndictmentHomeTeamAsStream(302, "home.txt");
        await documents.DownloadIndictmentAwayTeamAsStream(302, "away.txt");

        Assert.Contains("Fenbury Wanderers - Dunmore City", Encoding.UTF8.GetString(host.Browser.Downloads["overview.txt"]));
        Assert.Contains("Team: Fenbury Wanderers", Encoding.UTF8.GetString(host.Browser.Downloads["home.txt"]));
        Assert.Contains("Team: Dunmore City", Encoding.UTF8.GetString(host.Browser.Downloads["away.txt"]));

        var signedOut = _fixture.Host("expired-token");
        // With an expired token the server refuses the call and the manager throws
        // APICallException instead of returning.
        await Assert.ThrowsAsync<APICallException>(() => signedOut.Get<IDocumentManager>().DownloadMatchoverviewAsStream(302, "refused.txt"));
        // Nothing is written to the browser when the call fails, so the download only happens
        // after a successful response.
        Assert.False(signedOut.Browser.Downloads.ContainsKey("refused.txt"));
    }

    [Fact]
    public async Task UserClaimsAndPermissionsOnAReport()
    {
        var admin = _fixture.Host();
        var (reportId, _) = await admin.CreatePublishedReportAsync("Permissions report", 101, "Anything?");
        // The role grant gives Answer and the person grant gives Read, so the reporter's access
        // should combine both.
        await admin.Mediator.Send(new ReportCommands.GiveAccessToRoleCommand(reportId, "Reporter", ReportAccess.Answer));
        await admin.Mediator.Send(new ReportCommands.GiveAccessToPersonCommand(reportId, "reporter", ReportAccess.Read));
        var users = _fixture.Host("reporter-token").Get<IUserManager>();

        Assert.Contains(await users.GetAccessClaims(), c => c.Type == "role" && c.Value == "Reporter");
        var access = await users.GetAccessFor(reportId);
        // The expected (true, true, false) shows both grants are merged, while reviewing stays
        // denied because neither grant gives it.
        Assert.Equal((true, true, false), (access.CanRead, access.CanAnswer, access.CanReview));
        // A report with no grants at all gives null rather than an all-false access value.
        Assert.Null(await users.GetAccessFor(Guid.NewGuid()));
    }

    [Fact]
    public async Task AFailedResultReachesTheSnackbarAndTheCaller()
    {
        var host = _fixture.Host();

        // A request for an id that does not exist gets a failed result back from the server
        // instead of an exception.
        var result = await host.Mediator.Send(new ReportingQueries.GetReportByIdQuery(Guid.NewGuid()));

        // A failed result still reaches the caller, unlike a thrown error, for which the pipeline
        // returns null.
        Assert.False(result.Succeeded);
        Assert.Contains("Report not found.", host.SnackbarMessages);
    }

    [Fact]
    public async Task ClientAndMatchesPreferencesAreKept()
    {
        var host = _fixture.Host();
        var client = host.Get<ClientPreferenceManager>();
        var rows = host.Get<ViewMatchesComponentPreferenceManager>();

        Assert.True((await client.ChangeLanguageAsync("de-DE")).Succeeded);
        var lightTheme = await client.GetCurrentThemeAsync();
        // The first toggle returns true, meaning dark mode is now on, and GetCurrentThemeAsync
        // then hands back a theme with another light background.
        Assert.True(await client.ToggleDarkModeAsync());
        Assert.NotEqual(lightTheme.PaletteLight.Background, (await client.GetCurrentThemeAsync()).PaletteLight.Background);
        // Resolved again from the same host, the manager sees the earlier toggle, so this second
        // toggle turns dark mode off and returns false.
        Assert.False(await host.Get<ClientPreferenceManager>().ToggleDarkModeAsync());
        // Rows per page starts at 10 before anything is saved in this host.
        Assert.Equal(10, await rows.GetRowsPerPage());
        await rows.SetRowsPerPage(25);
        Assert.Equal(25, await host.Get<ViewMatchesComponentPreferenceManager>().GetRowsPerPage());
    }

    [Fact]
    public async Task TheLeagueFilterAndTheDateRangeClearEachOther()
    {
        var filter = _fixture.Host().Get<DashboardFilterPreferenceManager>();

        // Saving a league filter stores league, season and matchday together, and they are read
        // back as one tuple.
        await filter.SaveQuery("PL", "2026", 0);
        Assert.Equal(("PL", "2026", 0), await filter.GetLeagueFilterSettings());
        // Saving a date range clears the stored league filter to all nulls, and saving a league
        // filter later clears the date range in turn.
        await filter.SaveQuery(new DateTime(2026, 3, 1), null);
        Assert.Equal((null, null, null), await filter.GetLeagueFilterSettings());
        Assert.Equal((new DateTime(2026, 3, 1), null), await filter.GetDateRangeSettings());
        await filter.SaveQuery("CUP", null, null);
        Assert.Equal((null, null), await filter.GetDateRangeSettings());
    }

    [Fact]
    public async Task CopiesTextToTheClipboardWithAConfirmation()
    {
        var host = _fixture.Host();

        await host.Get<IClipboardService>().CopyToClipboardAsync("REP-2026-17");

        Assert.Equal("REP-2026-17", host.Browser.Clipboard);
        // Besides putting the text on the browser clipboard, the service shows a snackbar that
        // names the copied text.
        Assert.Contains("REP-2026-17 was copied to clipboard.", host.SnackbarMessages);
    }

    [Fact]
    public void PageHistoryGoesBackAndPeeks()
    {
        var host = _fixture.Host();
        var history = host.Get<PageHistoryManager>();
        var navigation = host.Get<NavigationManager>();
        // With no pages visited yet, Peek has nothing to return and gives null.
        Assert.Null(history.Peek());

        history.NavigateTo("reports");
        history.NavigateTo("reports/1");
        history.NavigateTo("reports/1/answers");
        Assert.Equal("http://localhost/reports/1", history.Peek());
        // Going back moves the browser to the peeked page and drops it from the history, so the
        // next Peek shows the page before it.
        history.NavigateBack();

        Assert.Equal("http://localhost/reports/1", navigation.Uri);
        Assert.Equal("http://localhost/reports", history.Peek());
        history.NavigateBack();
        // After the second step back only the first page is left, and there is nothing to return
        // to.
        Assert.False(history.CanNavigateBack());
    }

    [Fact]
    public async Task TheUsersAuditTrailAndItsExport()
    {
        var host = _fixture.Host("reviewer-token");
        // This request is what puts a "/api/v1/matchdata/matches/104" entry into the reviewer's
        // trail.
        await host.Mediator.Send(new GetMatchByIdQuery(104));
        var audits = host.Get<IAuditManager>();

        var trail = await audits.GetCurrentUserTrailsAsync();
        Assert.Contains(trail.Data, a => a.Path == "/api/v1/matchdata/matches/104" && a.UserId == "reviewer");
        // The trail holds entries of the signed-in user only.
        Assert.DoesNotContain(trail.Data, a => a.UserId != "reviewer");
        // The export is plain text with semicolon-separated fields, in which the method comes
        // right before the path.
        Assert.Contains(";GET;/api/v1/matchdata/matches/104", await audits.DownloadFileAsync());
    }

    [Fact]
    public async Task RequestsCarryTheBearerCredentialOnlyWhileRegistered()
    {
        var host = _fixture.Host();
        await host.Get<ClientPreferenceManager>().ChangeLanguageAsync("nl-NL");
        // With the interceptor registered in TestHost creation, the request succeeds and is
        // recorded in the admin's trail.
        Assert.True((await host.Mediator.Send(new GetMatchByIdQuery(101))).Succeeded);
        Assert.Contains((await host.Get<IAuditManager>().GetCurrentUserTrailsAsync()).Data, a => a.Path == "/api/v1/matchdata/matches/101");

        // Unregistering the interceptor changes how the requests after it are sent.
        host.Interceptor.DisposeEvent();

        // The next call now comes back Unauthorized: the error pipeline shows that reason and
        // hands the caller null instead of a result.
        Assert.Null(await host.Mediator.Send(new GetMatchByIdQuery(101)));
        Assert.Contains("Unauthorized", host.SnackbarMessages);
    }
}
