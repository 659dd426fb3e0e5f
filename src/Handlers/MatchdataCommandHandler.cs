/*
 * Serves the Matchdata queries that MediatR dispatches by sending a GET to the address
 * MatchdataEndpoint.GetRoute builds from each query. The two paged queries, for matches and
 * tournaments, read the response with ToPaginatedResult so that paging data comes back with the
 * items. The single-match lookup reads its response with ToResult. All three handlers share one
 * injected HttpClient and one set of JSON options and keep no other state.
 */
using MediatR;
using Welvevex.Matchreporting.Application.Features.Matchdata.Queries;
using Welvevex.Matchreporting.Application.Wrapper;
using Welvevex.Matchreporting.Client.Infrastructure.Extensions;
using Welvevex.Matchreporting.Client.Infrastructure.Routes;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Welvevex.Matchreporting.Client.Infrastructure.Handlers;

internal class MatchdataCommandHandler :
    IRequestHandler<GetPagedMatchesQuery, PaginatedResult<GetPagedMatchesResponse>>,
    IRequestHandler<GetMatchByIdQuery, IResult<GetMatchByIdResponse>>,
    IRequestHandler<GetPagedTournamentsQuery, PaginatedResult<GetPagedTournamentsResponse>>
{
    private readonly HttpClient _httpClient;
    private readonly JsonSerializerOptions _options;

    public MatchdataCommandHandler(HttpClient httpClient, JsonSerializerOptions options)
    {
        _httpClient = httpClient;
        _options = options;
    }

    public async Task<PaginatedResult<GetPagedMatchesResponse>> Handle(GetPagedMatchesQuery request, CancellationToken cancellationToken)
    {
        // The query is used only to build the address; the GET sends no body.
        var response = await _httpClient.GetAsync(MatchdataEndpoint.GetRoute(request), cancellationToken);
        return await response.ToPaginatedResult<GetPagedMatchesResponse>(_options);
    }

    public async Task<PaginatedResult<GetPagedTournamentsResponse>> Handle(GetPagedTournamentsQuery request, CancellationToken cancellationToken)
    {
        var response = await _httpClient.GetAsync(MatchdataEndpoint.GetRoute(request), cancellationToken);
        return await response.ToPaginatedResult<GetPagedTournamentsResponse>(_options);
    }

    public async Task<IResult<GetMatchByIdResponse>> Handle(GetMatchByIdQuery request, CancellationToken cancellationToken)
    {
        var response = await _httpClient.GetAsync(MatchdataEndpoint.GetRoute(request), cancellationToken);
        // A lookup by id gives one item, so the plain result wrapper is used instead of the
        // paginated one.
        return await response.ToResult<GetMatchByIdResponse>(_options);
    }
}
