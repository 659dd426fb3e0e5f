// Part of the stand-in for the app's web API: what it keeps in memory, seeded from seed.json.
using System.Text.Json;
using Welvevex.Matchreporting.Application.Features.Reporting.Models;
using Welvevex.Matchreporting.Application.Responses.Audit;
using Welvevex.Matchreporting.Shared.Requests.Identity;

namespace Stubs.Server;

public record User(string Id, string Name, string Token, List<PermissionResponseItem> Claims)
{
    public IEnumerable<string> Roles => Claims.Where(c => c.Type == "role").Select(c => c.Value);
}

public record League(string Id, string Name);

public record Tournament(int Id, string Name, string LeagueId, string Season);

public record Match(int Id, int TournamentId, int Matchday, DateTime Date, string HomeTeam, string AwayTeam);

public record Seed(List<User> Users, List<League> Leagues, List<Tournament> Tournaments, List<Match> Matches);

public record Grant(string? PersonId, string? Role, ReportAccess Access);

public record DataShare(Guid Id, string Recipient);

public record StoredFile(Guid FileId, string Filename, string ContentType);

public record Snapshot(int Version, string Name, DateTime CreatedOn, List<QuestionModel> Questions);

/// <summary>
/// Something that persons and roles can be given access to, and whose data can be shared.
/// </summary>
public interface IShared
{
    List<Grant> Access { get; }

    List<DataShare> DataShares { get; }
}

public class Report : IShared
{
    public Guid Id { get; } = Guid.NewGuid();
    public required string Title { get; set; }
    public int MatchId { get; set; }
    public Guid? AutomationId { get; set; }
    public ReportState State { get; set; }
    public DateTime? DueDate { get; set; }
    public bool AllowLateSubmission { get; set; }
    public List<QuestionModel> Questions { get; set; } = new();
    public List<Grant> Access { get; } = new();
    public List<DataShare> DataShares { get; } = new();
    public List<AnswerResponseItem> Answers { get; } = new();
    public List<AnswerResponseItem> PreviousAnswers { get; } = new();
    public List<ReviewRowResponse> Reviews { get; } = new();
    public List<StoredFile> Files { get; } = new();
}

public class Template
{
    public Guid Id { get; } = Guid.NewGuid();
    public required string Name { get; set; }
    public string? Description { get; set; }
    public List<QuestionModel> Questions { get; set; } = new();
    public List<Snapshot> Snapshots { get; } = new();
}

public class Automation : IShared
{
    public Guid Id { get; } = Guid.NewGuid();
    public required string Description { get; set; }
    public Guid TemplateId { get; set; }
    public int Version { get; set; }
    public int DaysUntilDue { get; set; }
    public DateTime? LastExecuted { get; set; }
    public List<int> Tournaments { get; } = new();
    public List<Grant> Access { get; } = new();
    public List<DataShare> DataShares { get; } = new();
}

public class DownloadItem
{
    public Guid Id { get; } = Guid.NewGuid();
    public required string Title { get; set; }
    public required string Category { get; set; }
    public string? Description { get; set; }
    public List<string> AccessRoles { get; set; } = new();
    public required string Filename { get; set; }
    public required string ContentType { get; set; }
    public required byte[] Content { get; set; }
}

public class Store
{
    public Store(Seed seed)
    {
        Seed = seed;
    }

    public Seed Seed { get; }
    public List<Report> Reports { get; } = new();
    public List<Template> Templates { get; } = new();
    public List<Automation> Automations { get; } = new();
    public List<DownloadItem> DownloadItems { get; } = new();
    public Dictionary<string, Guid> DownloadTokens { get; } = new();
    public List<AuditResponse> Audits { get; } = new();

    public static Store Load(string path) =>
        new(JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), Api.Json)!);

    public Match? FindMatch(int id) => Seed.Matches.FirstOrDefault(m => m.Id == id);

    public Tournament TournamentOf(Match match) => Seed.Tournaments.First(t => t.Id == match.TournamentId);

    public Snapshot? FindSnapshot(Guid templateId, int version) =>
        Templates.FirstOrDefault(t => t.Id == templateId)?.Snapshots.FirstOrDefault(s => s.Version == version);

    /// <summary>
    /// The kinds of access a user holds on a report, through grants to the user or to a role of the user.
    /// </summary>
    public HashSet<ReportAccess> AccessOf(User user, IShared shared) =>
        shared.Access.Where(g => g.PersonId == user.Id || (g.Role != null && user.Roles.Contains(g.Role))).Select(g => g.Access).ToHashSet();
}
