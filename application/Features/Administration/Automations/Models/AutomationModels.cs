using Welvevex.Matchreporting.Shared.Requests.Identity;

namespace Welvevex.Matchreporting.Application.Features.Administration.Automations.Models;

/// <summary>
/// A grant on an automation, to a person or to a role; reports it creates get the same grants.
/// </summary>
public record AccessResponseItem(string? PersonId, string? Role, ReportAccess Access);

public record DataShareResponseItem(Guid Id, string Recipient);

public record TournamentResponseItem(int Id, string Name, string LeagueId, string Season);

public record AutomationResponseItem(Guid Id, string Description, int TournamentCount, DateTime? LastExecuted);

public record GetAutomationByIdResponse(Guid Id, string Description, Guid TemplateId, int Version, int DaysUntilDue, DateTime? LastExecuted, List<TournamentResponseItem> Tournaments, List<AccessResponseItem> Access, List<DataShareResponseItem> DataShares);
