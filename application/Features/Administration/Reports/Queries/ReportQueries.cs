/*
 * Administration queries for one report by id and for searchable, ordered pages of reports and of
 * matches, each answered with this feature's response models.
 */
using MediatR;
using Welvevex.Matchreporting.Application.Features.Administration.Reports.Models;
using Welvevex.Matchreporting.Application.Wrapper;

namespace Welvevex.Matchreporting.Application.Features.Administration.Reports.Queries;

public record GetReportByIdQuery(Guid ReportId) : IRequest<IResult<GetReportByIdResponse>>, Interfaces.IRequest;

public record GetPagedReportsQuery(int PageNumber, int PageSize, string? SearchString = null, string[]? OrderBy = null) : IRequest<PaginatedResult<GetPagedReportsResponse>>, Interfaces.IRequest;

/// <summary>
/// FromDate and ToDate are init-only, so they are set in an object initializer after the positional
/// paging arguments and stay null otherwise.
/// </summary>
public record GetPagedMatchesQuery(int PageNumber, int PageSize, string? SearchString = null, string[]? OrderBy = null) : IRequest<PaginatedResult<GetPagedMatchesResponse>>, Interfaces.IRequest
{
    public DateTime? FromDate { get; init; }

    public DateTime? ToDate { get; init; }
}
