/*
 * Queries and response models for templates and their numbered snapshots: a paged template list,
 * one template's questions, the snapshots of one template and one snapshot with its questions.
 */
using MediatR;
using Welvevex.Matchreporting.Application.Features.Reporting.Models;
using Welvevex.Matchreporting.Application.Wrapper;

namespace Welvevex.Matchreporting.Application.Features.Administration.Templates.Queries;

/// <summary>
/// WithSnapshotsOnly defaults to false, and SnapshotCount in each TemplateResponseItem gives the
/// number of snapshots.
/// </summary>
public record GetPagedTemplatesQuery(int PageNumber, int PageSize, string? SearchString = null, string[]? OrderBy = null, bool WithSnapshotsOnly = false) : IRequest<PaginatedResult<TemplateResponseItem>>, Interfaces.IRequest;

public record GetTemplateByIdQuery(Guid TemplateId) : IRequest<IResult<GetTemplateByIdResponse>>, Interfaces.IRequest;

/// <summary>
/// Takes no page number or size and answers with an unpaged IEnumerable.
/// </summary>
public record GetSnapshotsForTemplateQuery(Guid TemplateId, string? SearchString = null, string[]? OrderBy = null) : IRequest<IResult<IEnumerable<SnapshotResponseItem>>>, Interfaces.IRequest;

/// <summary>
/// A snapshot is addressed by the pair TemplateId and Version, the pair that MakeSnapshotResponse
/// returns.
/// </summary>
public record GetTemplateSnapshotByIdQuery(Guid TemplateId, int Version) : IRequest<IResult<GetTemplateSnapshotByIdResponse>>, Interfaces.IRequest;

public record TemplateResponseItem(Guid Id, string Name, string? Description, int SnapshotCount);

public record GetTemplateByIdResponse(Guid Id, string Name, string? Description, List<QuestionModel> Questions);

public record SnapshotResponseItem(int Version, string Name, DateTime CreatedOn);

public record GetTemplateSnapshotByIdResponse(Guid TemplateId, int Version, string Name, List<QuestionModel> Questions);
