using Microsoft.AspNetCore.Components.Forms;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Files
{
    /// <summary>
    /// Blob storage access through SAS URIs, covering upload with a size limit, download, and
    /// issuing read URIs.
    /// </summary>
    public interface IFileStorageManager : IManager
    {
        /// <summary>
        ///     Uploads data from a <see cref="Stream"/> to a <see cref="Azure.Storage.Blobs.BlobClient"/>.
        ///     The <paramref name="uriWithSas"/> must have an sas with edit permission
        ///     
        ///     <example>
        ///        <code>
        ///           const string containerName = "stl-test-files";
        ///           const string filename = "business-letter.docx";
        ///
        ///           const string filters = "?sp=racwdl&st=2022-09-29T13:44:52Z&se=2022-09-29T21:44:52Z&sv=2021-06-08&sr=c&sig=SIGNATURE_PLACEHOLDER";
        ///
        ///           string uriString = $"https://<your account>.blob.core.windows.net/{containerName}/{filename}{filters}";
        ///
        ///           <see cref="IFileStorageManager"/> fileManager = dependencyInjectionContainer.Resolve<<see cref="IFileStorageManager"/>>();
        ///           await fileManager.UploadAsync(uriString, file, 200 * 1024);
        ///       </code>
        ///     </example>
        ///     
        ///     Use <see cref="GetReadUriWithSas(string, CancellationToken)"/> to get the <paramref name="uriWithSas"/>.
        /// </summary>
        /// <param name="uriWithSas">A sas <see cref="Uri"/> to a blob resource which has permissions to write in a <see cref="Stream"/>.</param>
        /// <param name="file">The <see cref="IBrowserFile"/> to upload.</param>
        /// <param name="maxFileSize">The maximum size in bytes allowed for a file.</param>
        /// <param name="metaData">Optional meta data for a <see cref="Azure.Storage.Blobs.BlobClient"/>.</param>
        /// <param name="progressCallback">Optional progress callback.</param>
        Task UploadAsync(Uri uriWithSas, IBrowserFile file, long maxFileSize = 512_000, IDictionary<string, string> metaData = null, Action<double> progressCallback = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// The filename names the saved file and the url is its source. This overload accepts
        /// cancellation, unlike DownloadAsync.
        /// </summary>
        Task DownloadAsStreamAsync(string filename, string url, CancellationToken cancellationToken = default);

        Task DownloadAsync(string filename, string url);

        /// <summary>
        /// Returns the url with a read SAS attached, which is only enough for reading. UploadAsync
        /// instead needs a SAS with write permission.
        /// </summary>
        Task<Uri> GetReadUriWithSas(string url, CancellationToken cancellationToken = default);
    }
}
