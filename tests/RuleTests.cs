/*
 * Checks client rules that need no running server. HTTP responses are turned into results or
 * APICallException with ToResult and the shared JSON options, while ErrorPipelineBehavior runs in
 * a small hand-built container that collects error logs and snackbars. Route builders are tested
 * on how they encode query values and which commands they accept. PageHistoryManager is tested on
 * how many pages it keeps, and ConvertSizeToReadableString on the edges between its units.
 */
using System.Globalization;
using System.Net;
using System.Text.Json;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MudBlazor;
using MudBlazor.Services;
using Stubs.Host;
using Welvevex.Matchreporting.Application.Features.Administration.Templates.Commands;
using Welvevex.Matchreporting.Application.Features.Administration.Templates.Queries;
using Welvevex.Matchreporting.Application.Features.Clubcenter.Queries;
using Welvevex.Matchreporting.Application.Features.Reporting.Commands;
using Welvevex.Matchreporting.Application.Features.Reporting.Queries;
using Welvevex.Matchreporting.Application.Wrapper;
using Welvevex.Matchreporting.Client.Infrastructure.Exceptions;
using Welvevex.Matchreporting.Client.Infrastructure.Extensions;
using Welvevex.Matchreporting.Client.Infrastructure.Handlers;
using Welvevex.Matchreporting.Client.Infrastructure.Managers.PageHistory;
using Welvevex.Matchreporting.Client.Infrastructure.Routes;
using Welvevex.Matchreporting.Infrastructure.Shared.Extensions;

namespace Welvevex.Matchreporting.Client.Infrastructure.Tests;

public class RuleTests
{
    /// <summary>
    /// One options instance, built with ApplySharedOptions, is used by every ToResult call in this
    /// class.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new JsonSerializerOptions().ApplySharedOptions();

    [Theory]
    [InlineData(HttpStatusCode.BadRequest, "Bad Request")]
    [InlineData(HttpStatusCode.Unauthorized, "Unauthorized")]
    [InlineData(HttpStatusCode.Forbidden, "Forbidden")]
    [InlineData(HttpStatusCode.NotFound, "Unkown error")]
    public async Task HttpStatusesMapToReasons(HttpStatusCode status, string reason)
    {
        var exception = await Assert.ThrowsAsync<APICallException>(() => new HttpResponseMessage(status).ToResult<int>(Options));

        Assert.Equal(reason, exception.Message);
    }

    [Fact]
    public async Task ABodyThatDoesNotFitTheDataTypeThrowsWithTheResultsMessages()
    {
        // "x" cannot be read as an int, so deserialization fails even though the status is OK.
        var response = new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("""{"succeeded":false,"messages":["Match not found.","Try again."],"data":"x"}""") };

        var exception = await Assert.ThrowsAsync<APICallException>(() => response.ToResult<int>(Options));

        // The result's messages are joined with a space to form the exception message, and the
        // JSON error is kept as the inner exception.
        Assert.Equal("Match not found. Try again.", exception.Message);
        Assert.IsType<JsonException>(exception.InnerException);
    }

    [Fact]
    public async Task TheErrorPipelineShowsAndLogsFailuresAndReturnsNullAfterAnException()
    {
        var logs = new LogCollector();
        // Duplicates are allowed in the snackbar because the generic text is expected twice, and
        // preventing duplicates would drop the second one.
        var services = new ServiceCollection().AddLogging(b => b.AddProvider(logs)).AddLocalization().AddMudServices(c => c.SnackbarConfiguration.PreventDuplicates = false)
            .AddSingleton<NavigationManager>(new NavigationStandIn("http://localhost/")).BuildServiceProvider();
        var snackbar = services.GetRequiredService<ISnackbar>();
        var pipeline = ActivatorUtilities.CreateInstance<ErrorPipelineBehavior<DeleteAnswerCommand, IResult>>(services);
        var request = new DeleteAnswerCommand(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        // Send wraps a plain delegate as the next step of the pipeline, so a throw inside it
        // behaves like a handler that throws.
        Task<IResult> Send(Func<IResult> next) => pipeline.Handle(request, () => Task.FromResult(next()), CancellationToken.None);

        var failed = new Result { Messages = ["Answer not found.", "Report closed."] };
        // A failed result is handed back as the same instance, and its messages are shown joined
        // by a newline.
        Assert.Same(failed, await Send(() => failed));
        // A failed result with no messages is shown with the generic text.
        await Send(() => new Result());
        // An APICallException is shown with its own message, and the caller receives null.
        Assert.Null(await Send(() => throw new APICallException(Result.Fail("Forbidden"))));
        // Any other exception is shown with the generic text, and the caller also receives null.
        Assert.Null(await Send(() => throw new InvalidOperationException("socket closed")));
        // A successful result shows nothing, even though it carries a message.
        await Send(() => Result.Success("Deleted."));

        var expected = new[] { "Answer not found.\nReport closed.", "Oops something went wrong.", "Forbidden", "Oops something went wrong." };
        Assert.Equal(expected, snackbar.ShownSnackbars.Select(s => s.Message));
        // Every message that is shown is also logged at Error level, in the same order.
        Assert.Equal(expected, logs.Messages);
        // Only the unexpected exception is passed to the logger; the APICallException is logged
        // without an exception object.
        Assert.IsType<InvalidOperationException>(logs.Exceptions.Single());
    }

    [Fact]
    public void QueryStringsSkipBlankValuesAndKeepZeroAndFalse()
    {
        // The search string " " and an empty LeagueId count as blank and are left out, while
        // Matchday 0 is still written.
        var matches = new GetPagedMatchesQuery(2, 25, " ", ["Date desc", "HomeTeam"]) { LeagueId = "", Season = "2026", Matchday = 0, ToDate = new DateTime(2026, 3, 8, 17, 0, 0) };
        var templates = new GetPagedTemplatesQuery(1, 10);

        // The two orderBy terms are joined with a comma and URL-encoded, and toDate is written as
        // a date only, without its 17:00 time.
        Assert.Equal("api/v1/reports/matches?&pageNumber=2&pageSize=25&orderBy=Date%20desc%2CHomeTeam&season=2026&matchday=0&toDate=2026-03-08", ReportingEndpoint.GetRoute(matches));
        // A false flag is written as "False" rather than dropped.
        Assert.Equal("api/v1/administration/templates?&pageNumber=1&pageSize=10&withSnapshotsOnly=False", AdministrationEndpoint.Templates.GetRoute(templates));
    }

    [Fact]
    public void TemplateCommandsRouteToCreateOrEditAndUnknownRequestsThrow()
    {
        var id = Guid.NewGuid();

        // A null id routes to create, and an id routes to edit under that id.
        Assert.Equal("api/v1/administration/templates/create", AdministrationEndpoint.Templates.GetRoute(new CreateOrEditTemplateCommand(null, "T", null, [])));
        Assert.Equal($"api/v1/administration/templates/{id}/edit", AdministrationEndpoint.Templates.GetRoute(new CreateOrEditTemplateCommand(id, "T", null, [])));
        // Each endpoint only maps requests of its own feature and throws NotImplementedException
        // for any other.
        Assert.Throws<NotImplementedException>(() => ReportingEndpoint.GetRoute(new GetDownloadItemsQuery()));
        Assert.Throws<NotImplementedException>(() => ClubcenterEndpoint.GetRoute(new GetLeaguesQuery()));
    }

    [Fact]
    public void PageHistoryIsTrimmedToTheNewest256Pages()
    {
        var navigation = new NavigationStandIn("http://localhost/");
        var history = new PageHistoryManager(navigation, NullLogger<PageHistoryManager>.Instance);
        // The loop visits 321 pages, p0 to p320.
        for (var page = 0; page <= 320; page++)
        {
            history.NavigateTo($"p{page}");
        }

        var steps = 0;
        for (; history.CanNavigateBack(); steps++)
        {
            history.NavigateBack();
        }

        // 256 steps back from p320 end on p64, so only the newest 256 earlier pages are kept.
        Assert.Equal((256, "http://localhost/p64"), (steps, navigation.Uri));
    }

    [Theory]
    [InlineData(1023L, "1023 Bytes")]
    [InlineData(1024L, "1 KB")]
    [InlineData(1023999L, "999.99 KB")]
    [InlineData(1125899906842624L, "1024 TB")]
    public void SizeTextAtItsBounds(long size, string text)
    {
        // The invariant culture makes the decimal separator a point for the expected texts.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

        // 1023 stays in bytes and 1024 becomes a whole "1 KB"; 1023999 / 1024 = 999.999 must show
        // as "999.99 KB" instead of rounding up to 1000; and 2^50 bytes is expected as "1024 TB".
        Assert.Equal(text, size.ConvertSizeToReadableString());
    }

    /// <summary>
    /// One object serves as both provider and logger, so every category writes into the same two
    /// lists.
    /// </summary>
    private sealed class LogCollector : ILoggerProvider, ILogger
    {
        public List<string> Messages { get; } = new();

        public List<Exception> Exceptions { get; } = new();

        public ILogger CreateLogger(string categoryName) => this;

        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            // Only Error entries are kept, so the lists hold just what the error pipeline reports.
            if (logLevel == LogLevel.Error)
            {
                Messages.Add(formatter(state, exception));
                // An exception is recorded only when one is passed, so the list counts exactly the
                // log calls that carried one.
                Exceptions.AddRange(exception == null ? [] : [exception]);
            }
        }

        public void Dispose()
        {
        }
    }
}
