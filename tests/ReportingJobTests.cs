/*
 * Covers the reporting workflow across users: an admin host creates and publishes a report with
 * TestHostExtensions, then reporter-token and reviewer-token hosts browse, answer, upload to,
 * submit and comment on it through MediatR. Every test creates its own report with a distinct
 * title, so searches and id lookups on the shared server stay apart from the data of other tests.
 * The upload test also reads the stored blob directly with the Azure SDK client and checks the
 * bytes that land in BrowserStandIn downloads.
 */
using Azure.Storage.Blobs;
using Stubs.Host;
using Welvevex.Matchreporting.Application.Features.Reporting.Commands;
using Welvevex.Matchreporting.Application.Features.Reporting.Models;
using Welvevex.Matchreporting.Application.Features.Reporting.Queries;
using Welvevex.Matchreporting.Client.Infrastructure.Extensions;
using Welvevex.Matchreporting.Client.Infrastructure.Managers.Files;
using Welvevex.Matchreporting.Client.Infrastructure.Routes;

namespace Welvevex.Matchreporting.Client.Infrastructure.Tests;

[Collection("host")]
public class ReportingJobTests
{
    private readonly HostFixture _fixture;

    public ReportingJobTests(HostFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public async Task ReporterBrowsesReportsMatchesAndLeagues()
    {
        // The report is created as admin and then read through a separate reporter host.
        var (reportId, questions) = await _fixture.Host().CreatePublishedReportAsync("Derby report", 102, "Pitch condition?");
        var mediator = _fixture.Host("reporter-token").Mediator;

        var reports = await mediator.Send(new GetPagedReportsQuery(1, 10, "Derby"));
        // The "Derby" search must find only this report, which works because no other test uses
        // that word in a title.
        Assert.Equal(reportId, Assert.Single(reports.Data).Id);

        // League PL, season 2026 and matchday 1 are expected to hold matches 102 and 101, newest
        // first.
        var matches = await mediator.Send(new GetPagedMatchesQuery(1, 10, OrderBy: ["Date desc"]) { LeagueId = "PL", Season = "2026", Matchday = 1 });
        Assert.Equal([102, 101], matches.Data.Select(m => m.Id));
        // The count is at least one rather than exactly one, because other reports on match 102
        // may exist on the shared server.
        Assert.True(matches.Data[0].ReportCount >= 1);
        var byDate = await mediator.Send(new GetPagedMatchesQuery(1, 10) { FromDate = new DateTime(2026, 3, 14), ToDate = new DateTime(2026, 3, 15) });
        // No order is given, so the ids are sorted before they are compared.
        Assert.Equal([103, 104], byDate.Data.Select(m => m.Id).Order());

        var leagues = await mediator.Send(new GetLeaguesQuery());
        Assert.Equal(["2026", "2027"], leagues.Data.Single(l => l.Id == "PL").Seasons);

        var byMatch = await mediator.Send(new GetReportsByMatchIdQuery(102));
        Assert.Contains(byMatch.Data.Reports, r => r.Id == reportId);
        var report = await mediator.Send(new GetReportByIdQuery(reportId));
        Assert.Equal("Pitch condition?", Assert.Single(report.Data.Questions).Text);
        Assert.Equal(ReportState.Published, (await mediator.Send(new GetReportStateQuery(reportId))).Data.State);
    }

    [Fact]
    public async Task ReporterAddsEditsReadsAndDeletesAnAnswer()
    {
        var (reportId, questions) = await _fixture.Host().CreatePublishedReportAsync("Attendance report", 101, "Attendance?");
        var mediator = _fixture.Host("reporter-token").Mediator;
        var questionId = questions[0].Id;

        // A null answer id adds a new answer, and passing the returned id edits that same answer
        // instead of adding another.
        var added = await mediator.Send(new AddOrEditAnswerCommand(reportId, questionId, null, "1200"));
        var edited = await mediator.Send(new AddOrEditAnswerCommand(reportId, questionId, added.Data.Id, "1250"));
        Assert.Equal(added.Data.Id, edited.Data.Id);
        // The current answers show only the newest value, while the previous answers keep the
        // replaced 1200.
        Assert.Equal("1250", Assert.Single((await mediator.Send(new GetQuestionAnswersByIdQuery(reportId, questionId))).Data.Answers).Value);
        Assert.Equal("1200", Assert.Single((await mediator.Send(new GetPreviousQuestionAnswersByIdQuery(reportId, questionId))).Data.Answers).Value);

        Assert.True((await mediator.Send(new DeleteAnswerCommand(reportId, questionId, added.Data.Id))).Succeeded);
        Assert.Empty((await mediator.Send(new GetQuestionAnswersByIdQuery(reportId, questionId))).Data.Answers);
        // After the delete the current list is empty and the previous list holds both values,
        // newest first.
        Assert.Equal(["1250", "1200"], (await mediator.Send(new GetPreviousQuestionAnswersByIdQuery(reportId, questionId))).Data.Answers.Select(a => a.Value));
    }

    [Fact]
    public async Task ReporterUploadsAFileThroughTheSignedLinkAndDownloadsIt()
    {
        var (reportId, questions) = await _fixture.Host().CreatePublishedReportAsync("Stands photo report", 101, "Photo of the stands");
        var host = _fixture.Host("reporter-token");
        // "stands " is 7 bytes, so 400 repeats make 2800 bytes.
        var content = System.Text.Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("stands ", 400)));
        var file = new BrowserFileStandIn("stands.txt", "text/plain", content);

        // The SAS result carries the upload Uri, the file id and the name, type and size that the
        // later steps reuse.
        var sas = (await host.Mediator.Send(new CreateNewFileSASCommand(reportId, questions[0].Id, Guid.NewGuid(), file.Name, file.ContentType, file.Size))).Data;
        // 2800 / 1024 = 2.734, shown as "2.73 KB"; the comma is replaced so cultures that use a
        // decimal comma give the same text.
        Assert.Equal("2.73 KB", sas.Size.ConvertSizeToReadableString().Replace(',', '.'));
        var files = host.Get<IFileStorageManager>();
        var progress = new List<double>();
        // The metadata from the SAS result is stored on the blob, and each progress value is
        // collected so the last one can be checked.
        await files.UploadAsync(sas.Uri, file, metaData: sas.GetStorageMetadata(), progressCallback: progress.Add);
        // A finished upload ends with a progress report of 100.
        Assert.Equal(100, progress.Last());

        var readUri = await files.GetReadUriWithSas(ReportingEndpoint.GetFileRoute(reportId, sas.FileId));
        // The read URI is used straight with the Azure SDK client, bypassing the application, to
        // check what was stored.
        var properties = await new BlobClient(readUri).GetPropertiesAsync();
        // The metadata key is read in lower case as "reportid" and holds the report id.
        Assert.Equal(reportId.ToString(), properties.Value.Metadata["reportid"]);
        // One route includes the file name and one does not, and both downloads must give back the
        // uploaded bytes unchanged.
        await files.DownloadAsync("link.txt", ReportingEndpoint.GetFileRoute(reportId, sas.FileId, sas.Filename));
        await files.DownloadAsStreamAsync("stream.txt", ReportingEndpoint.GetFileRoute(reportId, sas.FileId));
        Assert.Equal(content, host.Browser.Downloads["link.txt"]);
        Assert.Equal(content, host.Browser.Downloads["stream.txt"]);

        // An answer with no text value and a file descriptor links the uploaded blob to the
        // question.
        var answer = await host.Mediator.Send(new AddOrEditAnswerCommand(reportId, questions[0].Id, null, null, sas.CreateFileDescriptor()));
        Assert.Equal(new(sas.FileId, "text/plain", content.Length, "stands.txt", 1), answer.Data.File);
    }

    [Fact]
    public async Task ReporterSubmitsUnsubmitsAndClosesAReport()
    {
        var (reportId, _) = await _fixture.Host().CreatePublishedReportAsync("Referee report", 103, "Referee?");
        var mediator = _fixture.Host("reporter-token").Mediator;

        // Submitting returns the id of the submitted report.
        Assert.Equal(reportId, (await mediator.Send(new SubmitReportCommand(reportId))).Data);
        Assert.Equal(ReportState.Submitted, (await mediator.Send(new GetReportStateQuery(reportId))).Data.State);
        // Unsubmitting puts the report back into Published, from where it can still be closed.
        Assert.True((await mediator.Send(new UnSubmitReportCommand(reportId))).Succeeded);
        Assert.Equal(ReportState.Published, (await mediator.Send(new GetReportStateQuery(reportId))).Data.State);
        Assert.True((await mediator.Send(new CloseReportCommand(reportId))).Succeeded);
        Assert.Equal(ReportState.Closed, (await mediator.Send(new GetReportStateQuery(reportId))).Data.State);
    }

    [Fact]
    public async Task ReviewerReviewsAnAnswerAndReadsTheReview()
    {
        var (reportId, questions) = await _fixture.Host().CreatePublishedReportAsync("Injuries report", 104, "Injuries?");
        // The reporter answers first, since ReviewQuestionCommand needs the id of an existing
        // answer.
        var answer = await _fixture.Host("reporter-token").Mediator.Send(new AddOrEditAnswerCommand(reportId, questions[0].Id, null, "None"));
        var mediator = _fixture.Host("reviewer-token").Mediator;

        var row = await mediator.Send(new ReviewQuestionCommand(reportId, questions[0].Id, answer.Data.Id, false, "Check the medic's log"));
        // ReviewedBy comes from the user of the reviewer-token host.
        Assert.Equal("reviewer", row.Data.ReviewedBy);
        var review = await mediator.Send(new GetQuestionReviewByIdQuery(reportId, questions[0].Id));
        // Reading back by question gives exactly the row that the command returned.
        Assert.Equal(row.Data, Assert.Single(review.Data.Reviews));
    }
}
