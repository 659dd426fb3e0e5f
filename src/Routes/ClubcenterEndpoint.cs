using System;
using Welvevex.Matchreporting.Application.Features.Clubcenter.Commands;
using Welvevex.Matchreporting.Application.Features.Clubcenter.Queries;

namespace Welvevex.Matchreporting.Client.Infrastructure.Routes
{
    /// <summary>
    /// Maps the club center's download item requests to their API routes; any other request type
    /// throws NotImplementedException.
    /// </summary>
    public static class ClubcenterEndpoint
    {
        public static string GetRoute(Application.Interfaces.IRequest request)
        {
            return request switch
            {
                GetDownloadItemsQuery => "api/v1/clubcenter/downloaditems",
                CreateDownloadItemCommand => "api/v1/clubcenter/downloaditems",
                ChangeDownloadItemDetailsCommand e => $"api/v1/clubcenter/downloaditems/{e.DownloadItemId}/details",
                UpdateDownloadItemFileCommand e => $"api/v1/clubcenter/downloaditems/{e.DownloadItemId}/file",
                DeleteDownloadItemCommand e => $"api/v1/clubcenter/downloaditems/{e.DownloadItemId}",
                _ => throw new NotImplementedException("Route does not exist.")
            };
        }

        public static string GetAccessTokenEndpoint(Guid downloadItemId)
        {
            return $"api/v1/clubcenter/downloaditems/{downloadItemId}/accesstoken";
        }

        /// <summary>
        /// The one-off token travels as a query parameter, so the link works without the bearer
        /// credential.
        /// </summary>
        public static string GetDownloadEndpoint(Guid downloadItemId, string token)
        {
            return $"api/v1/clubcenter/downloaditems/{downloadItemId}/download?token={Uri.EscapeDataString(token)}";
        }
    }
}
