/*
 * Queries for a searchable, ordered page of automations, for one automation in full, and for the
 * tournaments offered as a lookup, each sent through MediatR.
 */
using MediatR;
using Welvevex.Matchreporting.Application.Features.Administration.Automations.Models;
using Welvevex.Matchreporting.Application.Wrapper;

namespace Welvevex.Matchreporting.Application.Features.Administration.Automations.Queries;

public record GetPagedAutomationQuery(int PageNumber, int PageSize, string? SearchString = null, string[]? OrderBy = null) : IRequest<PaginatedResult<AutomationResponseItem>>, Interfaces.IRequest;

public record GetAutomationByIdQuery(Guid AutomationId) : IRequest<IResult<GetAutomationByIdResponse>>, Interfaces.IRequest;

public record GetTournamentsLookupQuery : IRequest<IResult<IEnumerable<TournamentResponseItem>>>, Interfaces.IRequest;
