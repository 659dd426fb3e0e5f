/*
 * Forwards each report-administration MediatR request to a web API over HTTP and turns the reply
 * into the application's result wrappers. Every handler follows the same three steps. It asks
 * AdministrationEndpoint.Reports.GetRoute for the URL that matches the request type, sends the
 * request with the verb that operation uses, and hands the HttpResponseMessage to ToResult or
 * ToPaginatedResult with the shared serializer options. The class keeps no state beyond the
 * injected HttpClient and JsonSerializerOptions, so calls are independent and may come in any
 * order.
 */
using MediatR;
using Welvevex.Matchreporting.Application.Features.Administration.Reports.Commands;
using Welvevex.Matchreporting.Application.Features.Administration.Reports.Models;
using Welvevex.Matchreporting.Application.Features.Administration.Reports.Queries;
using Welvevex.Matchreporting.Application.Wrapper;
using Welvevex.Matchreporting.Client.Infrastructure.Extensions;
using Welvevex.Matchreporting.Client.Infrastructure.Routes;
using System.Net.Http.Json;
using System.Text.Json;

namespace Welvevex.Matchreporting.Client.Infrastructure.Handlers.Administration;
/// <summary>
/// One class implements all seventeen IRequestHandler interfaces, so this single type answers every
/// listed request. A new report request needs both an interface entry here and a Handle overload
/// whose parameter type selects the matching GetRoute overload at compile time.
/// </summary>
internal class ReportCommandHandler :
    IRequestHandler<GetPagedReportsQuery, PaginatedResult<GetPagedReportsResponse>>,
    IRequestHandler<GetPagedMatchesQuery, PaginatedResult<GetPagedMatchesResponse>>,
    IRequestHandler<GetReportByIdQuery, IResult<GetReportByIdResponse>>,
    IRequestHandler<CreateReportFromSnapshotCommand, IResult<Guid>>,
    IRequestHandler<CreateReportFromFormCommand, IResult<Guid>>,
    IRequestHandler<SetDueDateCommand, IResult<Guid>>,
    IRequestHandler<SetFormCommand, IResult<Guid>>,
    IRequestHandler<SetOptionsCommand, IResult<Guid>>,
    IRequestHandler<GiveAccessToPersonCommand, IResult<AccessResponseItem>>,
    IRequestHandler<GiveAccessToRoleCommand, IResult<AccessResponseItem>>,
    IRequestHandler<RevokeAccessFromPersonCommand, IResult<Guid>>,
    IRequestHandler<RevokeAccessFromRoleCommand, IResult<Guid>>,
    IRequestHandler<PublishReportCommand, IResult<Guid>>,
    IRequestHandler<CloseReportCommand, IResult<Guid>>,
    IRequestHandler<AddDataShareCommand, IResult<DataShareResponseItem>>,
    IRequestHandler<RemoveDataShareCommand, IResult>,
    IRequestHandler<DeleteReportCommand, IResult<Guid>>
{
    private readonly HttpClient _httpClient;
    /// <summary>
    /// The same options serialize outgoing command bodies and deserialize replies, so a naming or
    /// converter change here affects both directions at once.
    /// </summary>
    private readonly JsonSerializerOptions _options;

    /// <summary>
    /// Both dependencies are stored as given and shared by every Handle call on this instance.
    /// </summary>
    public ReportCommandHandler(HttpClient httpClient, JsonSerializerOptions options)
    {
        _httpClient = httpClient;
        _options = options;
    }

    /// <summary>
    /// Queries are sent as GET with no body, so the query's paging and filter values reach the
    /// server only through the route that GetRoute builds from the request.
    /// </summary>
    public async Task<PaginatedResult<GetPagedReportsResponse>> Handle(GetPagedReportsQuery request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Reports.GetRoute(request);
        var response = await _httpClient.GetAsync(route, cancellationToken);
        // ToPaginatedResult is used instead of ToResult so the caller gets a PaginatedResult. The
        // cancellation token goes to the send only, not to this conversion.
        return await response.ToPaginatedResult<GetPagedReportsResponse>(_options);
    }

    /// <summary>
    /// This follows the same GET-and-page path as reports; only the route overload and the item
    /// type differ.
    /// </summary>
    public async Task<PaginatedResult<GetPagedMatchesResponse>> Handle(GetPagedMatchesQuery request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Reports.GetRoute(request);
        var response = await _httpClient.GetAsync(route, cancellationToken);
        return await response.ToPaginatedResult<GetPagedMatchesResponse>(_options);
    }

    /// <summary>
    /// A single report is fetched by GET and unwrapped into an IResult rather than a paged result.
    /// </summary>
    public async Task<IResult<GetReportByIdResponse>> Handle(GetReportByIdQuery request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Reports.GetRoute(request);
        var response = await _httpClient.GetAsync(route, cancellationToken);
        return await response.ToResult<GetReportByIdResponse>(_options);
    }

    public async Task<IResult<Guid>> Handle(CreateReportFromSnapshotCommand request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Reports.GetRoute(request);
        // PostAsJsonAsync serializes the whole command object with _options as the request body,
        // and the reply is read as a Guid.
        var response = await _httpClient.PostAsJsonAsync(route, request, _options, cancellationToken);
        return await response.ToResult<Guid>(_options);
    }

    public async Task<IResult<Guid>> Handle(CreateReportFromFormCommand request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Reports.GetRoute(request);
        var response = await _httpClient.PostAsJsonAsync(route, request, _options, cancellationToken);
        return await response.ToResult<Guid>(_options);
    }

    /// <summary>
    /// The three Set commands use PUT with the command as the body, whereas creation and the state
    /// changes use POST. Each reads a Guid back from the reply.
    /// </summary>
    public async Task<IResult<Guid>> Handle(SetDueDateCommand request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Reports.GetRoute(request);
        var response = await _httpClient.PutAsJsonAsync(route, request, _options, cancellationToken);
        return await response.ToResult<Guid>(_options);
    }

    public async Task<IResult<Guid>> Handle(SetFormCommand request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Reports.GetRoute(request);
        var response = await _httpClient.PutAsJsonAsync(route, request, _options, cancellationToken);
        return await response.ToResult<Guid>(_options);
    }

    public async Task<IResult<Guid>> Handle(SetOptionsCommand request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Reports.GetRoute(request);
        var response = await _httpClient.PutAsJsonAsync(route, request, _options, cancellationToken);
        return await response.ToResult<Guid>(_options);
    }

    /// <summary>
    /// Granting access posts the command and reads back an AccessResponseItem rather than a bare
    /// Guid.
    /// </summary>
    public async Task<IResult<AccessResponseItem>> Handle(GiveAccessToPersonCommand request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Reports.GetRoute(request);
        var response = await _httpClient.PostAsJsonAsync(route, request, _options, cancellationToken);
        return await response.ToResult<AccessResponseItem>(_options);
    }

    public async Task<IResult<AccessResponseItem>> Handle(GiveAccessToRoleCommand request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Reports.GetRoute(request);
        var response = await _httpClient.PostAsJsonAsync(route, request, _options, cancellationToken);
        return await response.ToResult<AccessResponseItem>(_options);
    }

    /// <summary>
    /// Revoking uses DELETE, which sends no body here, so everything the server needs to identify
    /// the revocation must be in the route that GetRoute builds from the command.
    /// </summary>
    public async Task<IResult<Guid>> Handle(RevokeAccessFromPersonCommand request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Reports.GetRoute(request);
        var response = await _httpClient.DeleteAsync(route, cancellationToken);
        return await response.ToResult<Guid>(_options);
    }

    /// <summary>
    /// This sends the same bodiless DELETE as person revocation, so the role must also be carried
    /// in the route.
    /// </summary>
    public async Task<IResult<Guid>> Handle(RevokeAccessFromRoleCommand request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Reports.GetRoute(request);
        var response = await _httpClient.DeleteAsync(route, cancellationToken);
        return await response.ToResult<Guid>(_options);
    }

    /// <summary>
    /// Publishing and closing change a report's state by POST with the command as the body, and
    /// both read a Guid back.
    /// </summary>
    public async Task<IResult<Guid>> Handle(PublishReportCommand request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Reports.GetRoute(request);
        var response = await _httpClient.PostAsJsonAsync(route, request, _options, cancellationToken);
        return await response.ToResult<Guid>(_options);
    }

    public async Task<IResult<Guid>> Handle(CloseReportCommand request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Reports.GetRoute(request);
        var response = await _httpClient.PostAsJsonAsync(route, request, _options, cancellationToken);
        return await response.ToResult<Guid>(_options);
    }

    public async Task<IResult<Guid>> Handle(DeleteReportCommand request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Reports.GetRoute(request);
        // Deleting is a POST with the command as the body, like publishing and closing.
        var response = await _httpClient.PostAsJsonAsync(route, request, _options, cancellationToken);
        return await response.ToResult<Guid>(_options);
    }

    /// <summary>
    /// Adding a data share posts the command and reads back a DataShareResponseItem describing the
    /// new share.
    /// </summary>
    public async Task<IResult<DataShareResponseItem>> Handle(AddDataShareCommand request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Reports.GetRoute(request);
        var response = await _httpClient.PostAsJsonAsync(route, request, _options, cancellationToken);
        return await response.ToResult<DataShareResponseItem>(_options);
    }

    /// <summary>
    /// Removing a data share uses POST rather than DELETE. The reply is converted with the
    /// non-generic ToResult, since the caller receives only an IResult with no payload type.
    /// </summary>
    public async Task<IResult> Handle(RemoveDataShareCommand request, CancellationToken cancellationToken)
    {
        var route = AdministrationEndpoint.Reports.GetRoute(request);
        var response = await _httpClient.PostAsJsonAsync(route, request, _options, cancellationToken);
        return await response.ToResult(_options);
    }
}
