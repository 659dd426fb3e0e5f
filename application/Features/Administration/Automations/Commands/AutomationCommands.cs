/*
 * Defines the commands that build and run automations: creating one, changing its description or
 * its template snapshot and due offset, executing it, and adding or removing its tournaments,
 * grants and data shares. Each record is both a MediatR request and an Interfaces.IRequest. The
 * remove-tournament, remove-data-share and delete commands return a plain IResult. The add and
 * give commands return the added item's model, and the rest return the automation's Guid.
 */
using MediatR;
using Welvevex.Matchreporting.Application.Features.Administration.Automations.Models;
using Welvevex.Matchreporting.Application.Wrapper;
using Welvevex.Matchreporting.Shared.Requests.Identity;

namespace Welvevex.Matchreporting.Application.Features.Administration.Automations.Commands;

/// <summary>
/// An automation creates a report from the template snapshot for each match of its tournaments,
/// due DaysUntilDue days after the match.
/// </summary>
public record CreateAutomationCommand(string Description, Guid TemplateId, int Version, int DaysUntilDue) : IRequest<IResult<Guid>>, Interfaces.IRequest;

public record ChangeDescriptionCommand(Guid AutomationId, string Description) : IRequest<IResult<Guid>>, Interfaces.IRequest;

/// <summary>
/// Sets the template snapshot, named by TemplateId with Version, and DaysUntilDue together in one
/// request.
/// </summary>
public record UpdateAutomationOptionsCommand(Guid AutomationId, Guid TemplateId, int Version, int DaysUntilDue) : IRequest<IResult<Guid>>, Interfaces.IRequest;

public record ExecuteAutomationCommand(Guid AutomationId) : IRequest<IResult<Guid>>, Interfaces.IRequest;

public record AddTournamentCommand(Guid AutomationId, int TournamentId) : IRequest<IResult<TournamentResponseItem>>, Interfaces.IRequest;

public record RemoveTournamentCommand(Guid AutomationId, int TournamentId) : IRequest<IResult>, Interfaces.IRequest;

public record GiveAccessToPersonCommand(Guid AutomationId, string PersonId, ReportAccess Access) : IRequest<IResult<AccessResponseItem>>, Interfaces.IRequest;

public record GiveAccessToRoleCommand(Guid AutomationId, string Role, ReportAccess Access) : IRequest<IResult<AccessResponseItem>>, Interfaces.IRequest;

/// <summary>
/// Carries the same person and access kind as GiveAccessToPersonCommand but returns only the
/// automation's Guid.
/// </summary>
public record RevokeAccessFromPersonCommand(Guid AutomationId, string PersonId, ReportAccess Access) : IRequest<IResult<Guid>>, Interfaces.IRequest;

public record RevokeAccessFromRoleCommand(Guid AutomationId, string Role, ReportAccess Access) : IRequest<IResult<Guid>>, Interfaces.IRequest;

public record AddDataShareCommand(Guid AutomationId, string Recipient) : IRequest<IResult<DataShareResponseItem>>, Interfaces.IRequest;

/// <summary>
/// Names the share by the Id that AddDataShareCommand returns in DataShareResponseItem, not by its
/// recipient.
/// </summary>
public record RemoveDataShareCommand(Guid AutomationId, Guid DataShareId) : IRequest<IResult>, Interfaces.IRequest;

public record DeleteAutomationCommand(Guid AutomationId) : IRequest<IResult>, Interfaces.IRequest;
