/*
 * Turns automation-administration queries and commands dispatched through MediatR into HTTP calls
 * against the server. Each Handle method asks AdministrationEndpoint.Automations.GetRoute for the
 * URL of its request and sends the request with an HTTP verb. It then passes the
 * HttpResponseMessage to a ToResult or ToPaginatedResult extension, which converts it into the
 * wrapper result type. GET and DELETE calls carry no body, so GetRoute must encode everything
 * those requests hold, while POST and PUT commands are serialized as the JSON body. The only state
 * is the injected HttpClient and JsonSerializerOptions, which every handler shares and which are
 * set once in the constructor.
 */
using MediatR;
using Welvevex.Matchreporting.Application.Features.Administration.Automations.Commands;
using Welvevex.Matchreporting.Application.Features.Administration.Automations.Models;
using Welvevex.Matchreporting.Application.Features.Administration.Automations.Queries;
using Welvevex.Matchreporting.Application.Wrapper;
using Welvevex.Matchreporting.Client.Infrastructure.Extensions;
using Welvevex.Matchreporting.Client.Infrastructure.Routes;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Welvevex.Matchreporting.Client.Infrastructure.Handlers.Administration {
    /// <summary>
    /// One class handles fifteen request types, and MediatR picks the Handle overload by request
    /// type. Supporting another request therefore needs both a new interface entry in this list and
    /// a matching Handle overload below.
    /// </summary>
    internal class AutomationsCommandHandler :
        IRequestHandler<GetPagedAutomationQuery, PaginatedResult<AutomationResponseItem>>,
        IRequestHandler<GetAutomationByIdQuery, IResult<GetAutomationByIdResponse>>,
        IRequestHandler<GetTournamentsLookupQuery, IResult<IEnumerable<TournamentResponseItem>>>,
        IRequestHandler<CreateAutomationCommand, IResult<Guid>>,
        IRequestHandler<ChangeDescriptionCommand, IResult<Guid>>,
        IRequestHandler<UpdateAutomationOptionsCommand, IResult<Guid>>,
        IRequestHandler<AddTournamentCommand, IResult<TournamentResponseItem>>,
        IRequestHandler<RemoveTournamentCommand, IResult>,
        IRequestHandler<ExecuteAutomationCommand, IResult<Guid>>,
        IRequestHandler<GiveAccessToPersonCommand, IResult<AccessResponseItem>>,
        IRequestHandler<GiveAccessToRoleCommand, IResult<AccessResponseItem>>,
        IRequestHandler<RevokeAccessFromPersonCommand, IResult<Guid>>,
        IRequestHandler<RevokeAccessFromRoleCommand, IResult<Guid>>,
        IRequestHandler<AddDataShareCommand, IResult<DataShareResponseItem>>,
        IRequestHandler<RemoveDataShareCommand, IResult>,
        IRequestHandler<DeleteAutomationCommand, IResult> {
        /// <summary>
        /// Used by every handler, so its base address, headers and lifetime are whatever the code
        /// constructing this class configured.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Serializes the bodies of POST and PUT requests and is also passed to the result
        /// extensions. Changing it affects both directions for every operation at once.
        /// </summary>
        private readonly JsonSerializerOptions _options;

        public AutomationsCommandHandler(HttpClient httpClient, JsonSerializerOptions options) {
            _httpClient = httpClient;
            _options = options;
        }

        /// <summary>
        /// The paging and filter values reach the server only through the route built from the
        /// query. The body is read as a paginated result rather than a plain IResult.
        /// </summary>
        public async Task<PaginatedResult<AutomationResponseItem>> Handle(GetPagedAutomationQuery request, CancellationToken cancellationToken) {
            var response = await _httpClient.GetAsync(AdministrationEndpoint.Automations.GetRoute(request), cancellationToken);
            return await response.ToPaginatedResult<AutomationResponseItem>(_options);
        }

        /// <summary>
        /// Both the lookup by id and the tournament lookup below are GET requests, so the id and
        /// any filters travel in the URL.
        /// </summary>
        public async Task<IResult<GetAutomationByIdResponse>> Handle(GetAutomationByIdQuery request, CancellationToken cancellationToken) {
            var response = await _httpClient.GetAsync(AdministrationEndpoint.Automations.GetRoute(request), cancellationToken);
            return await response.ToResult<GetAutomationByIdResponse>(_options);
        }

        public async Task<IResult<IEnumerable<TournamentResponseItem>>> Handle(GetTournamentsLookupQuery request, CancellationToken cancellationToken) {
            var response = await _httpClient.GetAsync(AdministrationEndpoint.Automations.GetRoute(request), cancellationToken);
            return await response.ToResult<IEnumerable<TournamentResponseItem>>(_options);
        }

        /// <summary>
        /// The creation command is sent as the POST body, and the response payload is read as a
        /// Guid.
        /// </summary>
        public async Task<IResult<Guid>> Handle(CreateAutomationCommand command, CancellationToken cancellationToken) {
            var response = await _httpClient.PostAsJsonAsync(AdministrationEndpoint.Automations.GetRoute(command), command, _options, cancellationToken);
            return await response.ToResult<Guid>(_options);
        }

        /// <summary>
        /// Changing the description and updating options both PUT the whole command as the body and
        /// read a Guid back.
        /// </summary>
        public async Task<IResult<Guid>> Handle(ChangeDescriptionCommand command, CancellationToken cancellationToken) {
            var response = await _httpClient.PutAsJsonAsync(AdministrationEndpoint.Automations.GetRoute(command), command, _options, cancellationToken);
            return await response.ToResult<Guid>(_options);
        }

        public async Task<IResult<Guid>> Handle(UpdateAutomationOptionsCommand command, CancellationToken cancellationToken) {
            var response = await _httpClient.PutAsJsonAsync(AdministrationEndpoint.Automations.GetRoute(command), command, _options, cancellationToken);
            return await response.ToResult<Guid>(_options);
        }

        /// <summary>
        /// Execution is a POST with the command as body, so any execution parameters the command
        /// holds are sent in JSON rather than in the route.
        /// </summary>
        public async Task<IResult<Guid>> Handle(ExecuteAutomationCommand command, CancellationToken cancellationToken) {
            var response = await _httpClient.PostAsJsonAsync(AdministrationEndpoint.Automations.GetRoute(command), command, _options, cancellationToken);
            return await response.ToResult<Guid>(_options);
        }

        /// <summary>
        /// Adding a tournament returns the added item as a TournamentResponseItem instead of an id.
        /// </summary>
        public async Task<IResult<TournamentResponseItem>> Handle(AddTournamentCommand command, CancellationToken cancellationToken) {
            var response = await _httpClient.PostAsJsonAsync(AdministrationEndpoint.Automations.GetRoute(command), command, _options, cancellationToken);
            return await response.ToResult<TournamentResponseItem>(_options);
        }

        /// <summary>
        /// DELETE sends no body, so the route alone must identify the automation and tournament.
        /// The non-generic ToResult yields no payload.
        /// </summary>
        public async Task<IResult> Handle(RemoveTournamentCommand command, CancellationToken cancellationToken) {
            var response = await _httpClient.DeleteAsync(AdministrationEndpoint.Automations.GetRoute(command), cancellationToken);
            return await response.ToResult(_options);
        }

        /// <summary>
        /// Granting access to a person or a role posts the command and reads back the resulting
        /// AccessResponseItem.
        /// </summary>
        public async Task<IResult<AccessResponseItem>> Handle(GiveAccessToPersonCommand request, CancellationToken cancellationToken) {
            var response = await _httpClient.PostAsJsonAsync(AdministrationEndpoint.Automations.GetRoute(request), request, _options, cancellationToken);
            return await response.ToResult<AccessResponseItem>(_options);
        }

        public async Task<IResult<AccessResponseItem>> Handle(GiveAccessToRoleCommand request, CancellationToken cancellationToken) {
            var response = await _httpClient.PostAsJsonAsync(AdministrationEndpoint.Automations.GetRoute(request), request, _options, cancellationToken);
            return await response.ToResult<AccessResponseItem>(_options);
        }

        /// <summary>
        /// Revoking is a bodiless DELETE that still reads a Guid from the response. This differs
        /// from the tournament and automation removals, which read no payload.
        /// </summary>
        public async Task<IResult<Guid>> Handle(RevokeAccessFromPersonCommand request, CancellationToken cancellationToken) {
            var response = await _httpClient.DeleteAsync(AdministrationEndpoint.Automations.GetRoute(request), cancellationToken);
            return await response.ToResult<Guid>(_options);
        }

        public async Task<IResult<Guid>> Handle(RevokeAccessFromRoleCommand request, CancellationToken cancellationToken) {
            var response = await _httpClient.DeleteAsync(AdministrationEndpoint.Automations.GetRoute(request), cancellationToken);
            return await response.ToResult<Guid>(_options);
        }

        /// <summary>
        /// Deleting the automation itself is a bodiless DELETE, so the automation's id can only
        /// reach the server through the route.
        /// </summary>
        public async Task<IResult> Handle(DeleteAutomationCommand command, CancellationToken cancellationToken) {
            var response = await _httpClient.DeleteAsync(AdministrationEndpoint.Automations.GetRoute(command), cancellationToken);
            return await response.ToResult(_options);
        }

        /// <summary>
        /// Adding a data share posts the command and reads back the created DataShareResponseItem.
        /// </summary>
        public async Task<IResult<DataShareResponseItem>> Handle(AddDataShareCommand request, CancellationToken cancellationToken) {
            var response = await _httpClient.PostAsJsonAsync(AdministrationEndpoint.Automations.GetRoute(request), request, _options, cancellationToken);
            return await response.ToResult<DataShareResponseItem>(_options);
        }

        /// <summary>
        /// Removing a data share is sent as a POST with the command as JSON body, unlike the other
        /// removals, which use DELETE. The route GetRoute returns here must therefore accept POST.
        /// </summary>
        public async Task<IResult> Handle(RemoveDataShareCommand request, CancellationToken cancellationToken) {
            var response = await _httpClient.PostAsJsonAsync(AdministrationEndpoint.Automations.GetRoute(request), request, _options, cancellationToken);
            return await response.ToResult(_options);
        }
    }
}
