using Welvevex.Matchreporting.Application.Features.Reporting.Commands;
using Welvevex.Matchreporting.Application.Features.Reporting.Models.Answers;

namespace Welvevex.Matchreporting.Client.Infrastructure.Extensions;
/// <summary>
/// Extension helpers that turn file upload responses into storage metadata and descriptors, and
/// byte counts into display strings.
/// </summary>
public static class FileStorageHelper
{

    /// <summary>
    /// returns the metadata for the storage service the current response
    /// </summary>
    /// <param name="this">Instance of current response</param>
    /// <returns></returns>
    public static IDictionary<string, string> GetStorageMetadata(this CreateNewFileSASResponse @this) =>
        new Dictionary<string, string>
        {
            { "fileid", @this.FileId.ToString() },
            { "reportid", @this.ReportId.ToString() },
            { "questionid", @this.QuestionId.ToString() },
            { "fieldid", @this.FieldId.ToString() }
        };

    /// <summary>
    /// Get filedescriptor from SAssresponse
    /// </summary>
    /// <param name="this"></param>
    /// <returns></returns>
    public static FileDescriptorModel CreateFileDescriptor(this CreateNewFileSASResponse @this) =>
            new(@this.FileId, @this.ContentType, @this.Size, @this.Filename, @this.Filenumber);

    /// <summary>
    /// returns a readable string for the size of a file
    /// </summary>
    /// <param name="this"></param>
    /// <returns></returns>
    public static string ConvertSizeToReadableString(this long @this)
    {
        string[] SizeSuffixes = { "Bytes", "KB", "MB", "GB", "TB" };
        float size = @this;
        int order = 0;
        // Divides by 1024 per step, so 1536 becomes 1.5 KB and 1048576 becomes 1 MB.
        while (size >= 1024 && order < SizeSuffixes.Length - 1)
        {
            size /= 1024;
            order++;
        }
        // Truncates to two decimals rather than rounding, so 1023999 bytes shows as 999.99 KB. The
        // separator follows the current culture.
        return ((float)(Math.Truncate(size * 100d) / 100d)).ToString() + " " + SizeSuffixes[order];
    }
}
