/*
 * Sends the Clubcenter download-item requests that MediatR dispatches to the web API over HTTP and
 * turns each response into a result object. Each Handle overload builds its address by passing the
 * request to ClubcenterEndpoint.GetRoute, then gives the HttpResponseMessage to the ToResult
 * extension with the shared JSON options. Reads and deletes send no body. Detail changes are sent
 * as JSON. Both file-carrying commands are sent as multipart form data, with the file part
 * streamed from the command's own content stream.
 */
using MediatR;
using Welvevex.Matchreporting.Application.Features.Clubcenter.Commands;
using Welvevex.Matchreporting.Application.Features.Clubcenter.Models;
using Welvevex.Matchreporting.Application.Features.Clubcenter.Queries;
using Welvevex.Matchreporting.Application.Wrapper;
using Welvevex.Matchreporting.Client.Infrastructure.Extensions;
using Welvevex.Matchreporting.Client.Infrastructure.Routes;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Welvevex.Matchreporting.Client.Infrastructure.Handlers;

internal class ClubcenterCommandHandler :
    IRequestHandler<GetDownloadItemsQuery, IResult<IEnumerable<GetDownloadItemCollectionResponse>>>,
    IRequestHandler<CreateDownloadItemCommand, IResult<DownloadItemResponse>>,
    IRequestHandler<ChangeDownloadItemDetailsCommand, IResult<DownloadItemResponse>>,
    IRequestHandler<UpdateDownloadItemFileCommand, IResult<DownloadItemResponse>>,
    IRequestHandler<DeleteDownloadItemCommand, IResult>
{
    private readonly HttpClient _httpClient;
    /// <summary>
    /// These options read every response and also write the JSON body of the detail-change request.
    /// </summary>
    private readonly JsonSerializerOptions _options;

    public ClubcenterCommandHandler(HttpClient httpClient, JsonSerializerOptions options)
    {
        _httpClient = httpClient;
        _options = options;
    }

    public async Task<IResult<IEnumerable<GetDownloadItemCollectionResponse>>> Handle(GetDownloadItemsQuery request, CancellationToken cancellationToken)
    {
        var httpResponseMessage = await _httpClient.GetAsync(ClubcenterEndpoint.GetRoute(request), cancellationToken);
        return await httpResponseMessage.ToResult<IEnumerable<GetDownloadItemCollectionResponse>>(_options);
    }

    public async Task<IResult<DownloadItemResponse>> Handle(CreateDownloadItemCommand request, CancellationToken cancellationToken)
    {
        // Title and Category are always sent as form fields. The using declarations keep the
        // content alive until the POST finishes and dispose it when the method returns.
        using var multipartContent = new MultipartFormDataContent
        {
            { new StringContent(request.Title), "Title" },
            { new StringContent(request.Category), "Category" }
        };

        // Description is optional: a null, empty or whitespace-only value sends no field at all
        // rather than an empty one.
        if (!string.IsNullOrWhiteSpace(request.Description))
            multipartContent.Add(new StringContent(request.Description), "Description");

        // Each role becomes its own part under the same field name AccessRoles, so two roles give
        // two parts and an empty collection adds none.
        foreach(var accessRole in request.AccessRoles)
            multipartContent.Add(new StringContent(accessRole.ToString()), "AccessRoles");

        // The file part reads from a stream that the command opens. Its content type and length
        // headers are copied from the command.
        using var fileContent = new StreamContent(request.OpenContentStream()) { Headers = { ContentType = new MediaTypeHeaderValue(request.ContentType), ContentLength = request.ContentLength } };
        // The file is added last, under the part name Content, with the command's filename as the
        // part's file name.
        multipartContent.Add(fileContent, "\"Content\"", request.Filename);

        var httpResponseMessage = await _httpClient.PostAsync(ClubcenterEndpoint.GetRoute(request), multipartContent, cancellationToken);
        return await httpResponseMessage.ToResult<DownloadItemResponse>(_options);
    }

    public async Task<IResult<DownloadItemResponse>> Handle(UpdateDownloadItemFileCommand request, CancellationToken cancellationToken)
    {
        // Only the item id and the file are sent; this command carries no title, category or other
        // detail fields.
        using var multipartContent = new MultipartFormDataContent { { new StringContent(request.DownloadItemId.ToString()), "DownloadItemId" } };
        using var fileContent = new StreamContent(request.OpenContentStream()) { Headers = { ContentType = new MediaTypeHeaderValue(request.ContentType), ContentLength = request.ContentLength } };
        multipartContent.Add(fileContent, "\"Content\"", request.Filename);

        var httpResponseMessage = await _httpClient.PostAsync(ClubcenterEndpoint.GetRoute(request), multipartContent, cancellationToken);
        return await httpResponseMessage.ToResult<DownloadItemResponse>(_options);
    }
    public async Task<IResult<DownloadItemResponse>> Handle(ChangeDownloadItemDetailsCommand request, CancellationToken cancellationToken)
    {
        // Unlike the other commands, the whole command object is serialized as the JSON body.
        var httpResponseMessage = await _httpClient.PostAsJsonAsync(ClubcenterEndpoint.GetRoute(request), request, _options, cancellationToken);
        return await httpResponseMessage.ToResult<DownloadItemResponse>(_options);
    }

    public async Task<IResult> Handle(DeleteDownloadItemCommand request, CancellationToken cancellationToken)
    {
        // A delete returns no data, so the non-generic ToResult is used.
        var httpResponseMessage = await _httpClient.DeleteAsync(ClubcenterEndpoint.GetRoute(request), cancellationToken);
        return await httpResponseMessage.ToResult(_options);
    }
}
