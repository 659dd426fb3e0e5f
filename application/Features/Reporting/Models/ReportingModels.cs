/*
 * Models for the reporting side, where reports are filled in and reviewed: the report states, form
 * questions, report and match lists, answers with an optional file, and review rows.
 */
using Welvevex.Matchreporting.Application.Features.Reporting.Models.Answers;

namespace Welvevex.Matchreporting.Application.Features.Reporting.Models;

/// <summary>
/// The members take the values 0 to 3 in the order listed, so inserting one in the middle renumbers
/// those after it. The shared JSON options add JsonStringEnumConverter, so they travel by name.
/// </summary>
public enum ReportState
{
    Draft,
    Published,
    Submitted,
    Closed
}

/// <summary>
/// One question of a report's or a template's form.
/// </summary>
public record QuestionModel(Guid Id, string Text);

public record GetPagedReportsResponse(Guid Id, string Title, int MatchId, ReportState State, DateTime? DueDate);

/// <summary>
/// Unlike the other match models, this one carries LeagueId, Season and Matchday, the filters that
/// GetPagedMatchesQuery in Reporting.Queries offers.
/// </summary>
public record GetPagedMatchesResponse(int Id, string LeagueId, string Season, int Matchday, DateTime Date, string HomeTeam, string AwayTeam, int ReportCount);

public record LeaguesResponseItem(string Id, string Name, List<string> Seasons);

public record GetReportsByMatchIdResponse(int MatchId, List<GetPagedReportsResponse> Reports);

public record GetReportByIdResponse(Guid Id, string Title, int MatchId, ReportState State, DateTime? DueDate, List<QuestionModel> Questions);

public record ReportStateModel(Guid ReportId, ReportState State, DateTime? DueDate);

/// <summary>
/// Value and File are both nullable, matching the Value and File that AddOrEditAnswerCommand sends.
/// </summary>
public record AnswerResponseItem(Guid Id, Guid QuestionId, string? Value, FileDescriptorModel? File, string AnsweredBy, DateTime AnsweredOn);

public record GetQuestionAnswersByIdResponse(Guid QuestionId, List<AnswerResponseItem> Answers);

/// <summary>
/// The answers to the question that were replaced by an edit or deleted, newest first.
/// </summary>
public record GetPreviousQuestionAnswersByIdResponse(Guid QuestionId, List<AnswerResponseItem> Answers);

/// <summary>
/// AnswerId ties the row to the answer that was judged, the same id passed in
/// ReviewQuestionCommand.
/// </summary>
public record ReviewRowResponse(Guid AnswerId, bool Accepted, string? Comment, string ReviewedBy, DateTime ReviewedOn);

public record GetQuestionReviewByIdResponse(Guid QuestionId, List<ReviewRowResponse> Reviews);
