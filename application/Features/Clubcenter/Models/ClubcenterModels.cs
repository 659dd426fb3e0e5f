namespace Welvevex.Matchreporting.Application.Features.Clubcenter.Models;

/// <summary>
/// A downloadable file of the club center; AccessRoles lists the roles that may see it, none means
/// everyone.
/// </summary>
public record DownloadItemResponse(Guid Id, string Title, string Category, string? Description, List<string> AccessRoles, string Filename, string ContentType, long Size);

/// <summary>
/// The download items of one category.
/// </summary>
public record GetDownloadItemCollectionResponse(string Category, List<DownloadItemResponse> Items);
