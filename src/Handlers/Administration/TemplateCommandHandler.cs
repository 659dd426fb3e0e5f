/*
 * Sends template-administration MediatR requests to the web API and wraps the replies, using the
 * same route, send and convert steps as the report handler. Routes come from
 * AdministrationEndpoint.Templates.GetRoute. Queries go out as GET, create/edit and snapshot
 * commands go out as POST with the command as the body, and delete goes out as a bodiless DELETE.
 * No state is kept besides the injected client and serializer options.
 */
using MediatR;
using Welvevex.Matchreporting.Application.Features.Administration.Templates.Commands;
using Welvevex.Matchreporting.Application.Features.Administration.Templates.Queries;
using Welvevex.Matchreporting.Application.Wrapper;
using Welvevex.Matchreporting.Client.Infrastructure.Extensions;
using Welvevex.Matchreporting.Client.Infrastructure.Routes;
using System.Net.Http.Json;
using System.Text.Json;

namespace Welvevex.Matchreporting.Client.Infrastructure.Handlers.Administration;
/// <summary>
/// Seven request types are handled by this one class. Each type needs an interface entry here and a
/// Handle overload whose parameter type selects the matching GetRoute overload.
/// </summary>
internal class TemplateCommandHandler :
    IRequestHandler<GetPagedTemplatesQuery, PaginatedResult<TemplateResponseItem>>,
    IRequestHandler<GetTemplateByIdQuery, IResult<GetTemplateByIdResponse>>,
    IRequestHandler<GetTemplateSnapshotByIdQuery, IResult<GetTemplateSnapshotByIdResponse>>,
    IRequestHandler<GetSnapshotsForTemplateQuery, IResult<IEnumerable<SnapshotResponseItem>>>,
    IRequestHandler<CreateOrEditTemplateCommand, IResult<Guid>>,
    IRequestHandler<MakeSnapshotCommand, IResult<MakeSnapshotResponse>>,
    IRequestHandler<DeleteTemplateCommand, IResult>
{
    private readonly HttpClient _httpClient;
    /// <summary>
    /// These options are shared by outgoing bodies and incoming replies, so both sides use the same
    /// JSON naming and converters.
    /// </summary>
    private readonly JsonSerializerOptions _options;

    public TemplateCommandHandler(HttpClient httpClient, JsonSerializerOptions options)
    {
        _httpClient = httpClient;
        _options = options;
    }

    /// <summary>
    /// The paged list comes back as a PaginatedResult of TemplateResponseItem. Filters and paging
    /// travel only in the route, because GET carries no body.
    /// </summary>
    public async Task<PaginatedResult<TemplateResponseItem>> Handle(GetPagedTemplatesQuery request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Templates.GetRoute(request);
        var response = await _httpClient.GetAsync(route, cancellationToken);
        return await response.ToPaginatedResult<TemplateResponseItem>(_options);
    }

    public async Task<IResult<GetTemplateByIdResponse>> Handle(GetTemplateByIdQuery request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Templates.GetRoute(request);
        var response = await _httpClient.GetAsync(route, cancellationToken);
        return await response.ToResult<GetTemplateByIdResponse>(_options);
    }

    /// <summary>
    /// This fetches one snapshot by GET and unwraps it into an IResult, separately from the
    /// template fetch above.
    /// </summary>
    public async Task<IResult<GetTemplateSnapshotByIdResponse>> Handle(GetTemplateSnapshotByIdQuery request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Templates.GetRoute(request);
        var response = await _httpClient.GetAsync(route, cancellationToken);
        return await response.ToResult<GetTemplateSnapshotByIdResponse>(_options);
    }

    /// <summary>
    /// All snapshots for a template are returned as an IEnumerable inside an IResult rather than as
    /// a paged result.
    /// </summary>
    public async Task<IResult<IEnumerable<SnapshotResponseItem>>> Handle(GetSnapshotsForTemplateQuery request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Templates.GetRoute(request);
        var response = await _httpClient.GetAsync(route, cancellationToken);
        return await response.ToResult<IEnumerable<SnapshotResponseItem>>(_options);
    }

    /// <summary>
    /// One POST route serves both creating and editing, and the reply is read as a Guid either way.
    /// </summary>
    public async Task<IResult<Guid>> Handle(CreateOrEditTemplateCommand request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Templates.GetRoute(request);
        var response = await _httpClient.PostAsJsonAsync(route, request, _options, cancellationToken);
        return await response.ToResult<Guid>(_options);
    }

    public async Task<IResult<MakeSnapshotResponse>> Handle(MakeSnapshotCommand request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Templates.GetRoute(request);
        // The command is the body, and the route identifies the template being snapshotted too.
        var response = await _httpClient.PostAsJsonAsync(route, request, _options, cancellationToken);
        return await response.ToResult<MakeSnapshotResponse>(_options);
    }

    /// <summary>
    /// DELETE sends no body here, so the route alone identifies the template. The non-generic
    /// ToResult is used because the caller receives only an IResult with no payload type.
    /// </summary>
    public async Task<IResult> Handle(DeleteTemplateCommand request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Templates.GetRoute(request);
        var response = await _httpClient.DeleteAsync(route, cancellationToken);
        return await response.ToResult(_options);
    }
}
