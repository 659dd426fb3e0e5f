using MediatR;
using Welvevex.Matchreporting.Application.Features.Reporting.Models;
using Welvevex.Matchreporting.Application.Wrapper;

namespace Welvevex.Matchreporting.Application.Features.Administration.Templates.Commands;

/// <summary>
/// Without a TemplateId a template is created; with one, that template is edited.
/// </summary>
public record CreateOrEditTemplateCommand(Guid? TemplateId, string Name, string? Description, List<QuestionModel> Questions) : IRequest<IResult<Guid>>, Interfaces.IRequest;

public record MakeSnapshotCommand(Guid TemplateId) : IRequest<IResult<MakeSnapshotResponse>>, Interfaces.IRequest;

public record DeleteTemplateCommand(Guid TemplateId) : IRequest<IResult>, Interfaces.IRequest;

public record MakeSnapshotResponse(Guid TemplateId, int Version);
