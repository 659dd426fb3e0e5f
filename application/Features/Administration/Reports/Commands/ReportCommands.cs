/*
 * Defines the commands an administrator sends for one report. They cover creating it from a
 * template snapshot or from a list of questions, changing its form, options and due date, granting
 * or revoking access, managing data shares, and publishing, closing or deleting it. Each is a
 * MediatR request plus the Interfaces.IRequest marker. The create commands return the new report's
 * Guid, as do most of the others.
 */
using MediatR;
using Welvevex.Matchreporting.Application.Features.Administration.Reports.Models;
using Welvevex.Matchreporting.Application.Features.Reporting.Models;
using Welvevex.Matchreporting.Application.Wrapper;
using Welvevex.Matchreporting.Shared.Requests.Identity;

namespace Welvevex.Matchreporting.Application.Features.Administration.Reports.Commands;

/// <summary>
/// Version picks one numbered snapshot of the template, the same number that MakeSnapshotResponse
/// reports.
/// </summary>
public record CreateReportFromSnapshotCommand(Guid TemplateId, int Version, int MatchId, string Title) : IRequest<IResult<Guid>>, Interfaces.IRequest;

public record CreateReportFromFormCommand(string Title, int MatchId, List<QuestionModel> Questions) : IRequest<IResult<Guid>>, Interfaces.IRequest;

public record SetFormCommand(Guid ReportId, List<QuestionModel> Questions) : IRequest<IResult<Guid>>, Interfaces.IRequest;

/// <summary>
/// AllowLateSubmission lets reporters submit after the due date.
/// </summary>
public record SetOptionsCommand(Guid ReportId, bool AllowLateSubmission) : IRequest<IResult<Guid>>, Interfaces.IRequest;

public record SetDueDateCommand(Guid ReportId, DateTime? DueDate) : IRequest<IResult<Guid>>, Interfaces.IRequest;

/// <summary>
/// Has the same name as the automation command in its own namespace, but this one is keyed by
/// ReportId and returns this namespace's AccessResponseItem, so a file using both namespaces must
/// qualify the name.
/// </summary>
public record GiveAccessToPersonCommand(Guid ReportId, string PersonId, ReportAccess Access) : IRequest<IResult<AccessResponseItem>>, Interfaces.IRequest;

public record GiveAccessToRoleCommand(Guid ReportId, string Role, ReportAccess Access) : IRequest<IResult<AccessResponseItem>>, Interfaces.IRequest;

public record RevokeAccessFromPersonCommand(Guid ReportId, string PersonId, ReportAccess Access) : IRequest<IResult<Guid>>, Interfaces.IRequest;

public record RevokeAccessFromRoleCommand(Guid ReportId, string Role, ReportAccess Access) : IRequest<IResult<Guid>>, Interfaces.IRequest;

public record AddDataShareCommand(Guid ReportId, string Recipient) : IRequest<IResult<DataShareResponseItem>>, Interfaces.IRequest;

public record RemoveDataShareCommand(Guid ReportId, Guid DataShareId) : IRequest<IResult>, Interfaces.IRequest;

public record PublishReportCommand(Guid ReportId) : IRequest<IResult<Guid>>, Interfaces.IRequest;

public record CloseReportCommand(Guid ReportId) : IRequest<IResult<Guid>>, Interfaces.IRequest;

public record DeleteReportCommand(Guid ReportId) : IRequest<IResult<Guid>>, Interfaces.IRequest;
