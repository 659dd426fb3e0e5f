namespace Welvevex.Matchreporting.Client.Infrastructure.Routes
{
    public static class AuditEndpoint
    {
        public static string GetCurrentUserTrails => "api/audits";

        /// <summary>
        /// The current user's trail as exported text.
        /// </summary>
        public static string DownloadFile => "api/audits/export";
    }
}
