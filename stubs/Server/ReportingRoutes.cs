// Part of the stand-in for the app's web API: the reporter's routes under api/v1/reports.
using Azure.Storage.Sas;
using Welvevex.Matchreporting.Application.Features.Reporting.Commands;
using Welvevex.Matchreporting.Application.Features.Reporting.Models;
using HttpResult = Microsoft.AspNetCore.Http.IResult;

namespace Stubs.Server;

public static class ReportingRoutes
{
    public static void Map(WebApplication app)
    {
        var group = app.MapGroup("api/v1/reports");

        group.MapGet("", (HttpRequest request, Store store) => Api.Paged(Visible(store).Select(ToPaged), request, r => r.Title));
        group.MapGet("leagues", (Store store) => Api.Ok(store.Seed.Leagues.Select(l => new LeaguesResponseItem(l.Id, l.Name,
            store.Seed.Tournaments.Where(t => t.LeagueId == l.Id).Select(t => t.Season).Distinct().ToList())).ToList()));
        group.MapGet("matches", (string? leagueId, string? season, int? matchday, DateTime? fromDate, DateTime? toDate, HttpRequest request, Store store) =>
        {
            var matches = store.Seed.Matches.Select(m => (Match: m, Tournament: store.TournamentOf(m)))
                .Where(x => leagueId == null || x.Tournament.LeagueId == leagueId)
                .Where(x => season == null || x.Tournament.Season == season)
                .Where(x => matchday == null || x.Match.Matchday == matchday)
                .Where(x => fromDate == null || x.Match.Date.Date >= fromDate)
                .Where(x => toDate == null || x.Match.Date.Date <= toDate)
                .Select(x => new GetPagedMatchesResponse(x.Match.Id, x.Tournament.LeagueId, x.Tournament.Season, x.Match.Matchday, x.Match.Date,
                    x.Match.HomeTeam, x.Match.AwayTeam, Visible(store).Count(r => r.MatchId == x.Match.Id)));
            return Api.Paged(matches, request, m => $"{m.HomeTeam} {m.AwayTeam}");
        });
        group.MapGet("matches/{matchId:int}", (int matchId, Store store) => store.FindMatch(matchId) == null
            ? Api.Fail("Match not found.")
            : Api.Ok(new GetReportsByMatchIdResponse(matchId, Visible(store).Where(r => r.MatchId == matchId).Select(ToPaged).ToList())));
        group.MapGet("{id:guid}", (Guid id, Store store) => WithReport(store, id, r =>
            Api.Ok(new GetReportByIdResponse(r.Id, r.Title, r.MatchId, r.State, r.DueDate, r.Questions))));
        group.MapGet("{id:guid}/state", (Guid id, Store store) => WithReport(store, id, r => Api.Ok(new ReportStateModel(r.Id, r.State, r.DueDate))));

        group.MapGet("{id:guid}/question/{questionId:guid}/answer", (Guid id, Guid questionId, Store store) => WithQuestion(store, id, questionId, r =>
            Api.Ok(new GetQuestionAnswersByIdResponse(questionId, r.Answers.Where(a => a.QuestionId == questionId).ToList()))));
        group.MapGet("{id:guid}/question/{questionId:guid}/answer/previous", (Guid id, Guid questionId, Store store) => WithQuestion(store, id, questionId, r =>
            Api.Ok(new GetPreviousQuestionAnswersByIdResponse(questionId, r.PreviousAnswers.Where(a => a.QuestionId == questionId).Reverse().ToList()))));
        group.MapPost("{id:guid}/question/{questionId:guid}/answer", (Guid id, Guid questionId, AddOrEditAnswerCommand command, HttpContext context, Store store) =>
            WithOpenQuestion(store, id, questionId, r =>
            {
                var answer = new AnswerResponseItem(Guid.NewGuid(), questionId, command.Value, command.File, context.CurrentUser().Id, DateTime.UtcNow);
                r.Answers.Add(answer);
                return Api.Ok(answer);
            }));
        group.MapPost("{id:guid}/question/{questionId:guid}/answer/{answerId:guid}", (Guid id, Guid questionId, Guid answerId, AddOrEditAnswerCommand command, HttpContext context, Store store) =>
            WithAnswer(store, id, questionId, answerId, (r, old) =>
            {
                var answer = new AnswerResponseItem(answerId, questionId, command.Value, command.File, context.CurrentUser().Id, DateTime.UtcNow);
                r.PreviousAnswers.Add(old);
                r.Answers[r.Answers.IndexOf(old)] = answer;
                return Api.Ok(answer);
            }));
        group.MapDelete("{id:guid}/question/{questionId:guid}/answer/{answerId:guid}", (Guid id, Guid questionId, Guid answerId, Store store) =>
            WithAnswer(store, id, questionId, answerId, (r, old) =>
            {
                r.PreviousAnswers.Add(old);
                r.Answers.Remove(old);
                return Api.Done("Answer deleted.");
            }));

        group.MapGet("{id:guid}/question/{questionId:guid}/review", (Guid id, Guid questionId, Store store) => WithQuestion(store, id, questionId, r =>
            Api.Ok(new GetQuestionReviewByIdResponse(questionId, r.Reviews.Where(v => r.Answers.Any(a => a.Id == v.AnswerId && a.QuestionId == questionId)).ToList()))));
        group.MapPost("{id:guid}/question/{questionId:guid}/review/{answerId:guid}", (Guid id, Guid questionId, Guid answerId, ReviewQuestionCommand command, HttpContext context, Store store) =>
            WithQuestion(store, id, questionId, r =>
            {
                if (!r.Answers.Any(a => a.Id == answerId && a.QuestionId == questionId))
                {
                    return Api.Fail("Answer not found.");
                }

                var review = new ReviewRowResponse(answerId, command.Accepted, command.Comment, context.CurrentUser().Id, DateTime.UtcNow);
                r.Reviews.RemoveAll(v => v.AnswerId == answerId);
                r.Reviews.Add(review);
                return Api.Ok(review);
            }));

        group.MapPost("{id:guid}/files/createsas", (Guid id, CreateNewFileSASCommand command, Store store, FileStore files) =>
            WithQuestion(store, id, command.QuestionId, r =>
            {
                var file = new StoredFile(Guid.NewGuid(), command.Filename, command.ContentType);
                r.Files.Add(file);
                var uri = files.GetLink($"{id}/{file.FileId}", BlobSasPermissions.Create | BlobSasPermissions.Write);
                return Api.Ok(new CreateNewFileSASResponse(file.FileId, id, command.QuestionId, command.FieldId, command.ContentType, command.Size, command.Filename, r.Files.Count, uri));
            }));
        group.MapGet("{id:guid}/files/{name}", (Guid id, string name, Guid? fileId, Store store, FileStore files) => WithReport(store, id, r =>
        {
            var wanted = fileId ?? (Guid.TryParse(name, out var parsed) ? parsed : Guid.Empty);
            return r.Files.Any(f => f.FileId == wanted)
                ? Api.Ok(files.GetLink($"{id}/{wanted}", BlobSasPermissions.Read).ToString())
                : Api.Fail("File not found.");
        }));

        group.MapPost("{id:guid}/submit", (Guid id, Store store) => WithReport(store, id, r =>
        {
            if (r.State != ReportState.Published)
            {
                return Api.Fail("Only an open report can be submitted.");
            }

            if (r.DueDate < DateTime.UtcNow && !r.AllowLateSubmission)
            {
                return Api.Fail("The report is past its due date.");
            }

            r.State = ReportState.Submitted;
            return Api.Ok(r.Id);
        }));
        group.MapPost("{id:guid}/unsubmit", (Guid id, Store store) => WithReport(store, id, r =>
        {
            if (r.State != ReportState.Submitted)
            {
                return Api.Fail("Only a submitted report can be unsubmitted.");
            }

            r.State = ReportState.Published;
            return Api.Ok(r.Id);
        }));
        group.MapPost("{id:guid}/close", (Guid id, Store store) => WithReport(store, id, r => Close(r)));
    }

    public static HttpResult Close(Report report)
    {
        if (report.State is ReportState.Draft or ReportState.Closed)
        {
            return Api.Fail("Only a published or submitted report can be closed.");
        }

        report.State = ReportState.Closed;
        return Api.Ok(report.Id);
    }

    public static GetPagedReportsResponse ToPaged(Report r) => new(r.Id, r.Title, r.MatchId, r.State, r.DueDate);

    /// <summary>
    /// Reporters see the reports that an administrator has published, not drafts.
    /// </summary>
    private static IEnumerable<Report> Visible(Store store) => store.Reports.Where(r => r.State != ReportState.Draft);

    private static HttpResult WithReport(Store store, Guid id, Func<Report, HttpResult> action) =>
        Visible(store).FirstOrDefault(r => r.Id == id) is { } report ? action(report) : Api.Fail("Report not found.");

    private static HttpResult WithQuestion(Store store, Guid id, Guid questionId, Func<Report, HttpResult> action) =>
        WithReport(store, id, r => r.Questions.Any(q => q.Id == questionId) ? action(r) : Api.Fail("Question not found."));

    private static HttpResult WithOpenQuestion(Store store, Guid id, Guid questionId, Func<Report, HttpResult> action) =>
        WithQuestion(store, id, questionId, r => r.State == ReportState.Published ? action(r) : Api.Fail("The report is not open for answers."));

    private static HttpResult WithAnswer(Store store, Guid id, Guid questionId, Guid answerId, Func<Report, AnswerResponseItem, HttpResult> action) =>
        WithOpenQuestion(store, id, questionId, r => r.Answers.FirstOrDefault(a => a.Id == answerId && a.QuestionId == questionId) is { } answer
            ? action(r, answer)
            : Api.Fail("Answer not found."));
}
