/*
 * Builds the relative web API URL for each match data query. The paged queries hand their paging,
 * ordering, search and, for matches, tournament values to chained query string helpers. A single
 * match is addressed by its id in the path instead.
 */
using System;
using Welvevex.Matchreporting.Application.Features.Matchdata.Queries;
using Welvevex.Matchreporting.Client.Infrastructure.Extensions;

namespace Welvevex.Matchreporting.Client.Infrastructure.Routes
{
    /// <summary>
    /// Maps the match data queries to their API routes; any other request type throws
    /// NotImplementedException.
    /// </summary>
    public static class MatchdataEndpoint
    {
        /// <summary>
        /// The route is chosen by the request's runtime type. A null request, or any query type not
        /// listed here, falls to the discard arm and throws.
        /// </summary>
        public static string GetRoute(Application.Interfaces.IRequest request)
        {
            return request switch
            {
                GetPagedMatchesQuery e => "api/v1/matchdata/matches"
                    .StartQueryParams()
                    .AppendPaging(e.PageNumber, e.PageSize)
                    .AppendOrderBy(e.OrderBy)
                    .AppendSearch(e.SearchString)
                    .AppendQueryParam("tournamentId", e.TournamentId)
                    .EndQueryParams(),
                GetMatchByIdQuery e => $"api/v1/matchdata/matches/{e.MatchId}",
                GetPagedTournamentsQuery e => "api/v1/matchdata/tournaments"
                    .StartQueryParams()
                    .AppendPaging(e.PageNumber, e.PageSize)
                    .AppendOrderBy(e.OrderBy)
                    .AppendSearch(e.SearchString)
                    .EndQueryParams(),
                _ => throw new NotImplementedException("Route does not exist.")
            };
        }
    }
}
