/*
 * Moves files between the browser and Azure Blob Storage through SAS-signed addresses.
 * GetReadUriWithSas asks a server URL for a signed blob URI. The two download methods use that URI
 * in different ways: one lets JavaScript fetch the file by its address, and the other opens a blob
 * read stream in .NET and hands it to JavaScript. UploadAsync takes a SAS URI from the caller and
 * streams a browser-selected file straight to the blob, reporting progress as a percentage.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Welvevex.Matchreporting.Client.Infrastructure.Extensions;
using Welvevex.Matchreporting.Client.Infrastructure.Routes;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Files
{
    public class FileStorageManager : IFileStorageManager
    {
        private readonly IJSRuntime _runtime;
        private readonly HttpClient _httpClient;
        private readonly FileStorageManagerOptions _options;
        private readonly JsonSerializerOptions _serializerOptions;

        public FileStorageManager(IJSRuntime runtime, HttpClient httpClient, FileStorageManagerOptions options,  JsonSerializerOptions serializerOptions)
        {
            _runtime = runtime;
            _httpClient = httpClient;
            _options = options;
            _serializerOptions = serializerOptions;
        }

        public async Task DownloadAsync(string filename, string url)
        {
            // The browser fetches the file itself from the signed address, so no file bytes pass
            // through .NET here.
            var sasUri = await GetReadUriWithSas(url);

            // Give the file a  name and download it
            await _runtime.InvokeVoidAsync("triggerFileDownload", filename, sasUri.ToString());
        }

        public async Task DownloadAsStreamAsync(string filename, string url, CancellationToken cancellationToken = default)
        {
            var sasUri = await GetReadUriWithSas(url, cancellationToken);

            var blob = new BlobClient(sasUri);

            // The read starts at offset 0, the beginning of the blob. The stream is then wrapped
            // so that JavaScript can pull the bytes from .NET.
            var stream = await blob.OpenReadAsync(0, cancellationToken: cancellationToken);

            // provide a filename and the blob stream
            using var streamRef = new DotNetStreamReference(stream);

            // Give the file a name and download it
            await _runtime.InvokeVoidAsync("downloadFileFromStream", cancellationToken, filename, streamRef);
        }

        public async Task<Uri?> GetReadUriWithSas(string url, CancellationToken cancellationToken = default)
        {
            // Get the URI and SAS Token

            var sasUriResponse = await _httpClient.GetAsync(url, cancellationToken);
            // The response is read as a string result holding the signed URI. A failed result
            // makes the method return null instead of throwing.
            var sasUriResult = await sasUriResponse.ToResult<string>(_serializerOptions);

            return !sasUriResult.Succeeded ? null : new Uri(sasUriResult.Data!);
        }

        public async Task UploadAsync(Uri uriWithSas, IBrowserFile file, long maxFileSize = 512000, IDictionary<string, string>? metaData = null, Action<double>? progressCallback = null, CancellationToken cancellationToken = default)
        {
            // Get a hold of the blob client
            var blob = new BlobClient(uriWithSas);

            // Opening the browser file throws if the file is larger than maxFileSize, which
            // defaults to 512000 bytes. Callers with bigger files must pass a larger limit.
            using var contentStream = file.OpenReadStream(maxFileSize, cancellationToken);

            // Upload the file
            await blob.UploadAsync(contentStream, new BlobUploadOptions
            {
                HttpHeaders = new BlobHttpHeaders
                {
                    ContentType = file.ContentType
                },
                Metadata = metaData,
                TransferOptions = new Azure.Storage.StorageTransferOptions
                {
                    // Set the maximum number of parallel transfer workers
                    MaximumConcurrency = 10
                },
                ProgressHandler = new Progress<long>(progress =>
                {
                    if (progressCallback != null)
                    {
                        // Here progress is the number of bytes sent so far, so 256000 bytes of a
                        // 512000-byte file gives 50.0. The callback gets a percentage, not a byte
                        // count.
                        var percentage = 100.0 * progress / file.Size;
                        progressCallback(percentage);
                    }
                })
            }, cancellationToken: cancellationToken);
        }

    }

    /// <summary>
    /// Read-only holder for a base address, set once through the constructor.
    /// </summary>
    public class FileStorageManagerOptions
    {
        public string BaseAddress { get; }

        public FileStorageManagerOptions(string baseAddress)
        {
            BaseAddress = baseAddress;
        }
    }
}
