/*
 * Sends reporting requests from the client to a remote HTTP API, one MediatR handler per request
 * type. Each handler asks ReportingEndpoint.GetRoute for a URL built from the request, sends one
 * call on the shared HttpClient, and turns the response into a result wrapper through extension
 * methods. Every query is sent as a GET. Most commands POST the request object itself as JSON,
 * while DeleteAnswerCommand sends a DELETE with no body. The two paged queries go through
 * ToPaginatedResult and the rest go through ToResult, and the injected client and serializer
 * options are the only state the handlers share.
 */
using Welvevex.Matchreporting.Application.Features.Reporting.Commands;
using Welvevex.Matchreporting.Application.Features.Reporting.Models;
using Welvevex.Matchreporting.Application.Features.Reporting.Queries;
using Welvevex.Matchreporting.Application.Wrapper;
using Welvevex.Matchreporting.Client.Infrastructure.Extensions;
using Welvevex.Matchreporting.Client.Infrastructure.Routes;
using MediatR;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Welvevex.Matchreporting.Infrastructure.Shared;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http.Json;

namespace Welvevex.Matchreporting.Client.Infrastructure.Handlers
{
    /// <summary>
    /// One class implements sixteen IRequestHandler interfaces, so MediatR resolves this same type
    /// for every listed request. A new request needs both an entry in this list and a matching
    /// Handle overload, or MediatR finds no handler for it.
    /// </summary>
    internal class ReportCommandHandler :
        IRequestHandler<GetPagedReportsQuery, PaginatedResult<GetPagedReportsResponse>>,
        IRequestHandler<GetPagedMatchesQuery, PaginatedResult<GetPagedMatchesResponse>>,
        IRequestHandler<GetLeaguesQuery, IResult<IEnumerable<LeaguesResponseItem>>>,
        IRequestHandler<GetReportsByMatchIdQuery, IResult<GetReportsByMatchIdResponse>>,
        IRequestHandler<GetReportByIdQuery, IResult<GetReportByIdResponse>>,
        IRequestHandler<GetQuestionAnswersByIdQuery, IResult<GetQuestionAnswersByIdResponse>>,
        IRequestHandler<GetPreviousQuestionAnswersByIdQuery, IResult<GetPreviousQuestionAnswersByIdResponse>>,
        IRequestHandler<GetQuestionReviewByIdQuery, IResult<GetQuestionReviewByIdResponse>>,
        IRequestHandler<GetReportStateQuery, IResult<ReportStateModel>>,
        IRequestHandler<AddOrEditAnswerCommand, IResult<AnswerResponseItem>>,
        IRequestHandler<CreateNewFileSASCommand, IResult<CreateNewFileSASResponse>>,
        IRequestHandler<DeleteAnswerCommand, IResult>,
        IRequestHandler<SubmitReportCommand, IResult<Guid>>,
        IRequestHandler<UnSubmitReportCommand, IResult<Guid>>,
        IRequestHandler<CloseReportCommand, IResult<Guid>>,
        IRequestHandler<ReviewQuestionCommand, IResult<ReviewRowResponse>>
    {
        /// <summary>
        /// Route strings from GetRoute are passed to this client as they are, so how they resolve
        /// to a full URL depends on how the injected client is configured.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// The same options serialize outgoing command bodies and deserialize every response, so
        /// both directions follow one set of naming and converter rules.
        /// </summary>
        private readonly JsonSerializerOptions _options;

        /// <summary>
        /// Neither argument is checked for null, so a missing dependency only shows up when the
        /// first handler runs.
        /// </summary>
        public ReportCommandHandler(HttpClient httpClient, JsonSerializerOptions options)
        {
            _httpClient = httpClient;
            _options = options;
        }

        public async Task<PaginatedResult<GetPagedReportsResponse>> Handle(GetPagedReportsQuery request, CancellationToken cancellationToken)
        {
            // The cancellation token covers sending the request, but the conversion call below is
            // not given the token.
            var response = await _httpClient.GetAsync(ReportingEndpoint.GetRoute(request), cancellationToken);
            // Paged queries use ToPaginatedResult instead of ToResult, so the response is read
            // into a PaginatedResult rather than an IResult.
            return await response.ToPaginatedResult<GetPagedReportsResponse>(_options);
        }

        public async Task<PaginatedResult<GetPagedMatchesResponse>> Handle(GetPagedMatchesQuery request, CancellationToken cancellationToken)
        {
            var response = await _httpClient.GetAsync(ReportingEndpoint.GetRoute(request), cancellationToken);
            return await response.ToPaginatedResult<GetPagedMatchesResponse>(_options);
        }

        public async Task<IResult<IEnumerable<LeaguesResponseItem>>> Handle(GetLeaguesQuery request, CancellationToken cancellationToken)
        {
            var response = await _httpClient.GetAsync(ReportingEndpoint.GetRoute(request), cancellationToken);
            // The leagues list comes back wrapped as an IEnumerable, and no paging parameters are
            // sent by this handler itself.
            return await response.ToResult<IEnumerable<LeaguesResponseItem>>(_options);
        }

        public async Task<IResult<GetReportsByMatchIdResponse>> Handle(GetReportsByMatchIdQuery request, CancellationToken cancellationToken)
        {
            var response = await _httpClient.GetAsync(ReportingEndpoint.GetRoute(request), cancellationToken);
            return await response.ToResult<GetReportsByMatchIdResponse>(_options);
        }

        public async Task<IResult<GetReportByIdResponse>> Handle(GetReportByIdQuery request, CancellationToken cancellationToken)
        {
            var response = await _httpClient.GetAsync(ReportingEndpoint.GetRoute(request), cancellationToken);
            return await response.ToResult<GetReportByIdResponse>(_options);
        }

        public async Task<IResult<GetQuestionAnswersByIdResponse>> Handle(GetQuestionAnswersByIdQuery request, CancellationToken cancellationToken)
        {
            var response = await _httpClient.GetAsync(ReportingEndpoint.GetRoute(request), cancellationToken);
            return await response.ToResult<GetQuestionAnswersByIdResponse>(_options);
        }

        public async Task<IResult<GetPreviousQuestionAnswersByIdResponse>> Handle(GetPreviousQuestionAnswersByIdQuery request, CancellationToken cancellationToken)
        {
            var response = await _httpClient.GetAsync(ReportingEndpoint.GetRoute(request), cancellationToken);
            return await response.ToResult<GetPreviousQuestionAnswersByIdResponse>(_options);
        }

        public async Task<IResult<GetQuestionReviewByIdResponse>> Handle(GetQuestionReviewByIdQuery request, CancellationToken cancellationToken)
        {
            var response = await _httpClient.GetAsync(ReportingEndpoint.GetRoute(request), cancellationToken);
            return await response.ToResult<GetQuestionReviewByIdResponse>(_options);
        }

        public async Task<IResult<ReportStateModel>> Handle(GetReportStateQuery request, CancellationToken cancellationToken)
        {
            var response = await _httpClient.GetAsync(ReportingEndpoint.GetRoute(request), cancellationToken);
            // The report state is read into ReportStateModel, which comes from the Models
            // namespace rather than a query-specific response type.
            return await response.ToResult<ReportStateModel>(_options);
        }

        public async Task<IResult<AnswerResponseItem>> Handle(AddOrEditAnswerCommand request, CancellationToken cancellationToken)
        {
            // The whole command object becomes the JSON body, so every public property is
            // serialized, including any value that GetRoute also places in the URL.
            var response = await _httpClient.PostAsJsonAsync(ReportingEndpoint.GetRoute(request), request, _options, cancellationToken);
            return await response.ToResult<AnswerResponseItem>(_options);
        }

        public async Task<IResult<CreateNewFileSASResponse>> Handle(CreateNewFileSASCommand request, CancellationToken cancellationToken)
        {
            // The request is POSTed like the other commands, and the server's reply is read into
            // CreateNewFileSASResponse.
            var response = await _httpClient.PostAsJsonAsync(ReportingEndpoint.GetRoute(request), request, _options, cancellationToken);
            return await response.ToResult<CreateNewFileSASResponse>(_options);
        }

        public async Task<IResult> Handle(DeleteAnswerCommand request, CancellationToken cancellationToken)
        {
            // DELETE carries no body, so everything the server needs to find the answer must be
            // encoded by GetRoute into the URL.
            var response = await _httpClient.DeleteAsync(ReportingEndpoint.GetRoute(request), cancellationToken);
            // The non-generic ToResult is used because this command returns an IResult with no
            // data payload.
            return await response.ToResult(_options);
        }

        public async Task<IResult<Guid>> Handle(SubmitReportCommand request, CancellationToken cancellationToken)
        {
            // Submit, unsubmit and close share one shape: POST the command, then read a Guid from
            // the response.
            var response = await _httpClient.PostAsJsonAsync(ReportingEndpoint.GetRoute(request), request, _options, cancellationToken);
            return await response.ToResult<Guid>(_options);
        }

        public async Task<IResult<Guid>> Handle(UnSubmitReportCommand request, CancellationToken cancellationToken)
        {
            var response = await _httpClient.PostAsJsonAsync(ReportingEndpoint.GetRoute(request), request, _options, cancellationToken);
            // This handler differs from the submit handler only in its request type, which selects
            // a different GetRoute overload and therefore a different URL.
            return await response.ToResult<Guid>(_options);
        }

        public async Task<IResult<Guid>> Handle(CloseReportCommand request, CancellationToken cancellationToken)
        {
            var response = await _httpClient.PostAsJsonAsync(ReportingEndpoint.GetRoute(request), request, _options, cancellationToken);
            // Close also yields a Guid, read with the same options as the other commands.
            return await response.ToResult<Guid>(_options);
        }

        public async Task<IResult<ReviewRowResponse>> Handle(ReviewQuestionCommand request, CancellationToken cancellationToken)
        {
            // A review is POSTed like the other commands, but the reply is read into a
            // ReviewRowResponse rather than an identifier.
            var response = await _httpClient.PostAsJsonAsync(ReportingEndpoint.GetRoute(request), request, _options, cancellationToken);
            return await response.ToResult<ReviewRowResponse>(_options);
        }
    }

}
