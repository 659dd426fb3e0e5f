using MediatR;
using Welvevex.Matchreporting.Application.Features.Reporting.Models;
using Welvevex.Matchreporting.Application.Features.Reporting.Models.Answers;
using Welvevex.Matchreporting.Application.Wrapper;

namespace Welvevex.Matchreporting.Application.Features.Reporting.Commands;

public record SubmitReportCommand(Guid ReportId) : IRequest<IResult<Guid>>, Interfaces.IRequest;

public record UnSubmitReportCommand(Guid ReportId) : IRequest<IResult<Guid>>, Interfaces.IRequest;

public record CloseReportCommand(Guid ReportId) : IRequest<IResult<Guid>>, Interfaces.IRequest;

/// <summary>
/// Without an AnswerId a new answer is added to the question; with one, that answer is edited.
/// </summary>
public record AddOrEditAnswerCommand(Guid ReportId, Guid QuestionId, Guid? AnswerId, string? Value, FileDescriptorModel? File = null) : IRequest<IResult<AnswerResponseItem>>, Interfaces.IRequest;

public record DeleteAnswerCommand(Guid ReportId, Guid QuestionId, Guid AnswerId) : IRequest<IResult>, Interfaces.IRequest;

public record ReviewQuestionCommand(Guid ReportId, Guid QuestionId, Guid AnswerId, bool Accepted, string? Comment) : IRequest<IResult<ReviewRowResponse>>, Interfaces.IRequest;

/// <summary>
/// Asks for a link that allows uploading one file for a field of a question.
/// </summary>
public record CreateNewFileSASCommand(Guid ReportId, Guid QuestionId, Guid FieldId, string Filename, string ContentType, long Size) : IRequest<IResult<CreateNewFileSASResponse>>, Interfaces.IRequest;

/// <summary>
/// The upload link with write rights, and the file it stands for.
/// </summary>
public record CreateNewFileSASResponse(Guid FileId, Guid ReportId, Guid QuestionId, Guid FieldId, string ContentType, long Size, string Filename, int Filenumber, Uri Uri);
