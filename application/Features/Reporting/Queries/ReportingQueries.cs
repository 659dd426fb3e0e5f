/*
 * Defines the queries that a reporter's screens send. They cover one report with its questions and
 * its current state and due date, the current and previous answers and the reviews of one
 * question, the leagues with their seasons, the reports of one match, and paged reports and
 * matches. Question queries take both ReportId and QuestionId.
 */
using MediatR;
using Welvevex.Matchreporting.Application.Features.Reporting.Models;
using Welvevex.Matchreporting.Application.Wrapper;

namespace Welvevex.Matchreporting.Application.Features.Reporting.Queries;

public record GetReportByIdQuery(Guid ReportId) : IRequest<IResult<GetReportByIdResponse>>, Interfaces.IRequest;

/// <summary>
/// Answers with ReportStateModel, only the state and due date, without the questions that
/// GetReportByIdQuery brings.
/// </summary>
public record GetReportStateQuery(Guid ReportId) : IRequest<IResult<ReportStateModel>>, Interfaces.IRequest;

public record GetQuestionReviewByIdQuery(Guid ReportId, Guid QuestionId) : IRequest<IResult<GetQuestionReviewByIdResponse>>, Interfaces.IRequest;

public record GetQuestionAnswersByIdQuery(Guid ReportId, Guid QuestionId) : IRequest<IResult<GetQuestionAnswersByIdResponse>>, Interfaces.IRequest;

public record GetPreviousQuestionAnswersByIdQuery(Guid ReportId, Guid QuestionId) : IRequest<IResult<GetPreviousQuestionAnswersByIdResponse>>, Interfaces.IRequest;

public record GetLeaguesQuery : IRequest<IResult<IEnumerable<LeaguesResponseItem>>>, Interfaces.IRequest;

public record GetReportsByMatchIdQuery(int MatchId) : IRequest<IResult<GetReportsByMatchIdResponse>>, Interfaces.IRequest;

public record GetPagedReportsQuery(int PageNumber, int PageSize, string? SearchString = null, string[]? OrderBy = null) : IRequest<PaginatedResult<GetPagedReportsResponse>>, Interfaces.IRequest;

/// <summary>
/// LeagueId, Season, Matchday, FromDate and ToDate are init-only properties set in an object
/// initializer; each stays null when not given.
/// </summary>
public record GetPagedMatchesQuery(int PageNumber, int PageSize, string? SearchString = null, string[]? OrderBy = null) : IRequest<PaginatedResult<GetPagedMatchesResponse>>, Interfaces.IRequest
{
    public string? LeagueId { get; init; }

    public string? Season { get; init; }

    public int? Matchday { get; init; }

    public DateTime? FromDate { get; init; }

    public DateTime? ToDate { get; init; }
}
