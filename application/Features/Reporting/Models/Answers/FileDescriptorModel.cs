namespace Welvevex.Matchreporting.Application.Features.Reporting.Models.Answers;

/// <summary>
/// A file stored for an answer: its id, type, size in bytes, name and its number within the report.
/// </summary>
public record FileDescriptorModel(Guid FileId, string ContentType, long Size, string Filename, int Filenumber);
