/*
 * Response models for the administration report pages: paged reports, paged matches with how many
 * reports each has, and one report in full with its questions, options, grants and data shares.
 * The grant and data share records repeat the automation models' shapes in their own namespace.
 */
using Welvevex.Matchreporting.Application.Features.Reporting.Models;
using Welvevex.Matchreporting.Shared.Requests.Identity;

namespace Welvevex.Matchreporting.Application.Features.Administration.Reports.Models;

/// <summary>
/// A grant on a report, to a person or to a role.
/// </summary>
public record AccessResponseItem(string? PersonId, string? Role, ReportAccess Access);

public record DataShareResponseItem(Guid Id, string Recipient);

public record GetPagedReportsResponse(Guid Id, string Title, int MatchId, ReportState State, DateTime? DueDate);

public record GetPagedMatchesResponse(int Id, DateTime Date, string HomeTeam, string AwayTeam, string Tournament, int ReportCount);

public record GetReportByIdResponse(Guid Id, string Title, int MatchId, ReportState State, DateTime? DueDate, bool AllowLateSubmission, List<QuestionModel> Questions, List<AccessResponseItem> Access, List<DataShareResponseItem> DataShares);
