/*
 * Defines the commands that create a club center download item, change its details, replace its
 * file and delete it. The two commands that carry a file take a Func<Stream> rather than a Stream,
 * so the record holds no open stream and content is opened only when OpenContentStream runs.
 */
using MediatR;
using Welvevex.Matchreporting.Application.Features.Clubcenter.Models;
using Welvevex.Matchreporting.Application.Wrapper;

namespace Welvevex.Matchreporting.Application.Features.Clubcenter.Commands;

/// <summary>
/// Creates a download item with its file; ContentStream, supplied by the caller, opens the file's
/// content.
/// </summary>
public record CreateDownloadItemCommand(string Title, string Category, string? Description, List<string> AccessRoles, string Filename, string ContentType, long? ContentLength, Func<Stream> ContentStream) : IRequest<IResult<DownloadItemResponse>>, Interfaces.IRequest
{
    /// <summary>
    /// Calls the caller's delegate on each invocation and returns whatever stream it yields.
    /// </summary>
    public Stream OpenContentStream() => ContentStream();
}

/// <summary>
/// Carries no file fields; the file is changed through UpdateDownloadItemFileCommand.
/// </summary>
public record ChangeDownloadItemDetailsCommand(Guid DownloadItemId, string Title, string Category, string? Description, List<string> AccessRoles) : IRequest<IResult<DownloadItemResponse>>, Interfaces.IRequest;

public record UpdateDownloadItemFileCommand(Guid DownloadItemId, string Filename, string ContentType, long? ContentLength, Func<Stream> ContentStream) : IRequest<IResult<DownloadItemResponse>>, Interfaces.IRequest
{
    public Stream OpenContentStream() => ContentStream();
}

public record DeleteDownloadItemCommand(Guid DownloadItemId) : IRequest<IResult>, Interfaces.IRequest;
