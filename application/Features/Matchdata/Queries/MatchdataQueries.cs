/*
 * Defines the match data queries: a page of matches that can be limited to one TournamentId, one
 * match with its tournament's league and season, and a page of tournaments with match counts.
 * GetPagedMatchesQuery and GetPagedMatchesResponse also exist in the Reporting and Administration
 * features with other fields, so the using directive decides which one a caller gets.
 */
using MediatR;
using Welvevex.Matchreporting.Application.Wrapper;

namespace Welvevex.Matchreporting.Application.Features.Matchdata.Queries;

public record GetPagedMatchesQuery(int PageNumber, int PageSize, string? SearchString = null, string[]? OrderBy = null, int? TournamentId = null) : IRequest<PaginatedResult<GetPagedMatchesResponse>>, Interfaces.IRequest;

public record GetMatchByIdQuery(int MatchId) : IRequest<IResult<GetMatchByIdResponse>>, Interfaces.IRequest;

public record GetPagedTournamentsQuery(int PageNumber, int PageSize, string? SearchString = null, string[]? OrderBy = null) : IRequest<PaginatedResult<GetPagedTournamentsResponse>>, Interfaces.IRequest;

public record GetPagedMatchesResponse(int Id, int TournamentId, int Matchday, DateTime Date, string HomeTeam, string AwayTeam);

public record GetMatchByIdResponse(int Id, int TournamentId, string Tournament, string LeagueId, string Season, int Matchday, DateTime Date, string HomeTeam, string AwayTeam);

public record GetPagedTournamentsResponse(int Id, string Name, string LeagueId, string Season, int MatchCount);
