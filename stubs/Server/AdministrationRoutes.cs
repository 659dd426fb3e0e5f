// Part of the stand-in for the app's web API: the administration routes for reports, their
// documents, templates and automations.
using Welvevex.Matchreporting.Application.Features.Administration.Automations.Commands;
using Welvevex.Matchreporting.Application.Features.Administration.Reports.Commands;
using Welvevex.Matchreporting.Application.Features.Administration.Templates.Commands;
using Welvevex.Matchreporting.Application.Features.Administration.Templates.Queries;
using Welvevex.Matchreporting.Application.Features.Reporting.Models;
using Welvevex.Matchreporting.Shared.Requests.Identity;
using AutomationModels = Welvevex.Matchreporting.Application.Features.Administration.Automations.Models;
using ReportModels = Welvevex.Matchreporting.Application.Features.Administration.Reports.Models;
using HttpResult = Microsoft.AspNetCore.Http.IResult;

namespace Stubs.Server;

public static class AdministrationRoutes
{
    private record PersonGrant(string PersonId, ReportAccess Access);

    private record RoleGrant(string Role, ReportAccess Access);

    private record ShareRequest(string Recipient);

    private record ShareRemoval(Guid DataShareId);

    public static void Map(WebApplication app)
    {
        MapReports(app.MapGroup("api/v1/administration/reports"));
        MapTemplates(app.MapGroup("api/v1/administration/templates"));
        MapAutomations(app.MapGroup("api/v1/administration/automations"));
    }

    private static void MapReports(RouteGroupBuilder group)
    {
        HttpResult With(Store store, Guid id, Func<Report, HttpResult> action) =>
            store.Reports.FirstOrDefault(r => r.Id == id) is { } report ? action(report) : Api.Fail("Report not found.");

        ReportModels.AccessResponseItem ToAccess(Grant g) => new(g.PersonId, g.Role, g.Access);

        ReportModels.DataShareResponseItem ToShare(DataShare s) => new(s.Id, s.Recipient);

        group.MapPost("create", (CreateReportFromSnapshotCommand c, Store store) => store.FindSnapshot(c.TemplateId, c.Version) is { } snapshot
            ? Create(store, c.Title, c.MatchId, snapshot.Questions)
            : Api.Fail("Snapshot not found."));
        group.MapPost("createform", (CreateReportFromFormCommand c, Store store) => Create(store, c.Title, c.MatchId, c.Questions));
        group.MapPut("{id:guid}/form", (Guid id, SetFormCommand c, Store store) => With(store, id, r =>
        {
            if (r.State != ReportState.Draft)
            {
                return Api.Fail("Only a draft's form can be changed.");
            }

            r.Questions = c.Questions;
            return Api.Ok(r.Id);
        }));
        group.MapPut("{id:guid}/options", (Guid id, SetOptionsCommand c, Store store) => With(store, id, r =>
        {
            r.AllowLateSubmission = c.AllowLateSubmission;
            return Api.Ok(r.Id);
        }));
        group.MapPut("{id:guid}/duedate", (Guid id, SetDueDateCommand c, Store store) => With(store, id, r =>
        {
            r.DueDate = c.DueDate;
            return Api.Ok(r.Id);
        }));
        MapSharing(group, (store, id) => store.Reports.FirstOrDefault(r => r.Id == id), "Report not found.",
            ToAccess, ToShare);
        group.MapPost("{id:guid}/publish", (Guid id, Store store) => With(store, id, r =>
        {
            if (r.State != ReportState.Draft)
            {
                return Api.Fail("Only a draft can be published.");
            }

            r.State = ReportState.Published;
            return Api.Ok(r.Id);
        }));
        group.MapPost("{id:guid}/close", (Guid id, Store store) => With(store, id, ReportingRoutes.Close));
        group.MapPost("{id:guid}", (DeleteReportCommand c, Store store) => With(store, c.ReportId, r =>
        {
            store.Reports.Remove(r);
            return Api.Ok(r.Id);
        }));
        group.MapGet("{id:guid}", (Guid id, Store store) => With(store, id, r => Api.Ok(new ReportModels.GetReportByIdResponse(
            r.Id, r.Title, r.MatchId, r.State, r.DueDate, r.AllowLateSubmission, r.Questions,
            r.Access.Select(ToAccess).ToList(), r.DataShares.Select(ToShare).ToList()))));
        group.MapGet("matches", (DateTime? fromDate, DateTime? toDate, HttpRequest request, Store store) => Api.Paged(
            store.Seed.Matches.Where(m => (fromDate == null || m.Date.Date >= fromDate) && (toDate == null || m.Date.Date <= toDate))
                .Select(m => new ReportModels.GetPagedMatchesResponse(m.Id, m.Date, m.HomeTeam, m.AwayTeam, store.TournamentOf(m).Name, store.Reports.Count(r => r.MatchId == m.Id))),
            request, m => $"{m.HomeTeam} {m.AwayTeam} {m.Tournament}"));
        group.MapGet("", (HttpRequest request, Store store) => Api.Paged(
            store.Reports.Select(r => new ReportModels.GetPagedReportsResponse(r.Id, r.Title, r.MatchId, r.State, r.DueDate)), request, r => r.Title));

        group.MapGet("documents/{matchId:int}/matchoverview", (int matchId, Store store) => Document(store, matchId, m =>
            $"Match overview\n{store.TournamentOf(m).Name}, matchday {m.Matchday}, {m.Date:yyyy-MM-dd HH:mm}\n{m.HomeTeam} - {m.AwayTeam}\n" +
            string.Concat(store.Reports.Where(r => r.MatchId == m.Id).Select(r => $"Report: {r.Title} ({r.State})\n"))));
        group.MapGet("documents/{matchId:int}/indictment/hometeam", (int matchId, Store store) => Document(store, matchId, m => Indictment(store, m, m.HomeTeam, m.AwayTeam)));
        group.MapGet("documents/{matchId:int}/indictment/awayteam", (int matchId, Store store) => Document(store, matchId, m => Indictment(store, m, m.AwayTeam, m.HomeTeam)));
    }

    private static HttpResult Create(Store store, string title, int matchId, List<QuestionModel> questions)
    {
        if (string.IsNullOrWhiteSpace(title))
        {
            return Api.Fail("A title is required.");
        }

        if (store.FindMatch(matchId) == null)
        {
            return Api.Fail("Match not found.");
        }

        var report = new Report { Title = title, MatchId = matchId, Questions = questions };
        store.Reports.Add(report);
        return Api.Ok(report.Id);
    }

    private static HttpResult Document(Store store, int matchId, Func<Match, string> text) =>
        store.FindMatch(matchId) is { } match ? Results.Text(text(match)) : Api.Fail("Match not found.");

    private static string Indictment(Store store, Match match, string team, string opponent) =>
        $"Indictment\nTeam: {team}\nMatch: {match.HomeTeam} - {match.AwayTeam} against {opponent}\n{store.TournamentOf(match).Name}, matchday {match.Matchday}, {match.Date:yyyy-MM-dd HH:mm}\n";

    /// <summary>
    /// The access and data share routes that reports and automations have alike.
    /// </summary>
    private static void MapSharing<TAccess, TShare>(RouteGroupBuilder group, Func<Store, Guid, IShared?> find, string notFound, Func<Grant, TAccess> toAccess, Func<DataShare, TShare> toShare)
    {
        HttpResult With(Store store, Guid id, Func<IShared, HttpResult> action) => find(store, id) is { } shared ? action(shared) : Api.Fail(notFound);

        HttpResult Give(IShared shared, Grant grant)
        {
            if (!shared.Access.Contains(grant))
            {
                shared.Access.Add(grant);
            }

            return Api.Ok(toAccess(grant));
        }

        HttpResult Revoke(IShared shared, Guid id, Grant grant) => shared.Access.Remove(grant) ? Api.Ok(id) : Api.Fail("Access not found.");

        group.MapPost("{id:guid}/access/person", (Guid id, PersonGrant g, Store store) => With(store, id, s => store.Seed.Users.Any(u => u.Id == g.PersonId)
            ? Give(s, new Grant(g.PersonId, null, g.Access))
            : Api.Fail("Person not found.")));
        group.MapPost("{id:guid}/access/role", (Guid id, RoleGrant g, Store store) => With(store, id, s => string.IsNullOrWhiteSpace(g.Role)
            ? Api.Fail("A role is required.")
            : Give(s, new Grant(null, g.Role, g.Access))));
        group.MapDelete("{id:guid}/access/person/{personId}/{access}", (Guid id, string personId, ReportAccess access, Store store) =>
            With(store, id, s => Revoke(s, id, new Grant(personId, null, access))));
        group.MapDelete("{id:guid}/access/role/{role}/{access}", (Guid id, string role, ReportAccess access, Store store) =>
            With(store, id, s => Revoke(s, id, new Grant(null, role, access))));
        group.MapPost("{id:guid}/datashare/add", (Guid id, ShareRequest r, Store store) => With(store, id, s =>
        {
            if (string.IsNullOrWhiteSpace(r.Recipient))
            {
                return Api.Fail("A recipient is required.");
            }

            var share = new DataShare(Guid.NewGuid(), r.Recipient);
            s.DataShares.Add(share);
            return Api.Ok(toShare(share));
        }));
        group.MapPost("{id:guid}/datashare/remove", (Guid id, ShareRemoval r, Store store) => With(store, id, s =>
            s.DataShares.RemoveAll(d => d.Id == r.DataShareId) > 0 ? Api.Done("Data share removed.") : Api.Fail("Data share not found.")));
    }

    private static void MapTemplates(RouteGroupBuilder group)
    {
        HttpResult With(Store store, Guid id, Func<Template, HttpResult> action) =>
            store.Templates.FirstOrDefault(t => t.Id == id) is { } template ? action(template) : Api.Fail("Template not found.");

        HttpResult Save(Store store, Template template, CreateOrEditTemplateCommand c)
        {
            if (string.IsNullOrWhiteSpace(c.Name))
            {
                return Api.Fail("A name is required.");
            }

            (template.Name, template.Description, template.Questions) = (c.Name, c.Description, c.Questions);
            if (!store.Templates.Contains(template))
            {
                store.Templates.Add(template);
            }

            return Api.Ok(template.Id);
        }

        group.MapPost("create", (CreateOrEditTemplateCommand c, Store store) => Save(store, new Template { Name = c.Name }, c));
        group.MapPost("{id:guid}/edit", (Guid id, CreateOrEditTemplateCommand c, Store store) => With(store, id, t => Save(store, t, c)));
        group.MapPost("{id:guid}/makesnapshot", (MakeSnapshotCommand c, Store store) => With(store, c.TemplateId, t =>
        {
            var snapshot = new Snapshot(t.Snapshots.Count + 1, t.Name, DateTime.UtcNow, t.Questions.ToList());
            t.Snapshots.Add(snapshot);
            return Api.Ok(new MakeSnapshotResponse(t.Id, snapshot.Version));
        }));
        group.MapDelete("{id:guid}", (Guid id, Store store) => With(store, id, t =>
        {
            store.Templates.Remove(t);
            return Api.Done("Template deleted.");
        }));
        group.MapGet("", (bool? withSnapshotsOnly, HttpRequest request, Store store) => Api.Paged(
            store.Templates.Where(t => withSnapshotsOnly != true || t.Snapshots.Count > 0)
                .Select(t => new TemplateResponseItem(t.Id, t.Name, t.Description, t.Snapshots.Count)),
            request, t => $"{t.Name} {t.Description}"));
        group.MapGet("{id:guid}/snapshots", (Guid id, HttpRequest request, Store store) => With(store, id, t => Api.Ok(Api.Query(
            t.Snapshots.Select(s => new SnapshotResponseItem(s.Version, s.Name, s.CreatedOn)), request, s => s.Name).ToList())));
        group.MapGet("{id:guid}", (Guid id, Store store) => With(store, id, t => Api.Ok(new GetTemplateByIdResponse(t.Id, t.Name, t.Description, t.Questions))));
        group.MapGet("{id:guid}/snapshot/{version:int}", (Guid id, int version, Store store) => With(store, id, t =>
            t.Snapshots.FirstOrDefault(s => s.Version == version) is { } s
                ? Api.Ok(new GetTemplateSnapshotByIdResponse(t.Id, s.Version, s.Name, s.Questions))
                : Api.Fail("Snapshot not found.")));
    }

    private static void MapAutomations(RouteGroupBuilder group)
    {
        HttpResult With(Store store, Guid id, Func<Automation, HttpResult> action) =>
            store.Automations.FirstOrDefault(a => a.Id == id) is { } automation ? action(automation) : Api.Fail("Automation not found.");

        AutomationModels.TournamentResponseItem ToItem(Tournament t) => new(t.Id, t.Name, t.LeagueId, t.Season);

        AutomationModels.AccessResponseItem ToAccess(Grant g) => new(g.PersonId, g.Role, g.Access);

        AutomationModels.DataShareResponseItem ToShare(DataShare s) => new(s.Id, s.Recipient);

        group.MapPost("create", (CreateAutomationCommand c, Store store) =>
        {
            if (string.IsNullOrWhiteSpace(c.Description))
            {
                return Api.Fail("A description is required.");
            }

            if (store.FindSnapshot(c.TemplateId, c.Version) == null)
            {
                return Api.Fail("Snapshot not found.");
            }

            var automation = new Automation { Description = c.Description, TemplateId = c.TemplateId, Version = c.Version, DaysUntilDue = c.DaysUntilDue };
            store.Automations.Add(automation);
            return Api.Ok(automation.Id);
        });
        group.MapPut("{id:guid}/changedescription", (Guid id, ChangeDescriptionCommand c, Store store) => With(store, id, a =>
        {
            if (string.IsNullOrWhiteSpace(c.Description))
            {
                return Api.Fail("A description is required.");
            }

            a.Description = c.Description;
            return Api.Ok(a.Id);
        }));
        group.MapPut("{id:guid}/updateoptions", (Guid id, UpdateAutomationOptionsCommand c, Store store) => With(store, id, a =>
        {
            if (store.FindSnapshot(c.TemplateId, c.Version) == null)
            {
                return Api.Fail("Snapshot not found.");
            }

            (a.TemplateId, a.Version, a.DaysUntilDue) = (c.TemplateId, c.Version, c.DaysUntilDue);
            return Api.Ok(a.Id);
        }));
        group.MapPost("{id:guid}/execute", (Guid id, Store store) => With(store, id, a =>
        {
            if (store.FindSnapshot(a.TemplateId, a.Version) is not { } snapshot)
            {
                return Api.Fail("Snapshot not found.");
            }

            // One published report for each match of the automation's tournaments that has none
            // from this automation yet, with the automation's grants and data shares.
            foreach (var match in store.Seed.Matches.Where(m => a.Tournaments.Contains(m.TournamentId)
                && !store.Reports.Any(r => r.AutomationId == a.Id && r.MatchId == m.Id)))
            {
                var report = new Report
                {
                    Title = $"{a.Description}: {match.HomeTeam} - {match.AwayTeam}",
                    MatchId = match.Id,
                    AutomationId = a.Id,
                    State = ReportState.Published,
                    DueDate = match.Date.AddDays(a.DaysUntilDue),
                    Questions = snapshot.Questions.ToList()
                };
                report.Access.AddRange(a.Access);
                report.DataShares.AddRange(a.DataShares.Select(s => s with { Id = Guid.NewGuid() }));
                store.Reports.Add(report);
            }

            a.LastExecuted = DateTime.UtcNow;
            return Api.Ok(a.Id);
        }));
        group.MapPost("{id:guid}/tournaments/{tournamentId:int}", (Guid id, int tournamentId, Store store) => With(store, id, a =>
        {
            if (store.Seed.Tournaments.FirstOrDefault(t => t.Id == tournamentId) is not { } tournament)
            {
                return Api.Fail("Tournament not found.");
            }

            if (!a.Tournaments.Contains(tournamentId))
            {
                a.Tournaments.Add(tournamentId);
            }

            return Api.Ok(ToItem(tournament));
        }));
        group.MapDelete("{id:guid}/tournaments/{tournamentId:int}", (Guid id, int tournamentId, Store store) => With(store, id, a =>
            a.Tournaments.Remove(tournamentId) ? Api.Done("Tournament removed.") : Api.Fail("Tournament not found.")));
        MapSharing(group, (store, id) => store.Automations.FirstOrDefault(a => a.Id == id), "Automation not found.",
            ToAccess, ToShare);
        group.MapDelete("{id:guid}", (Guid id, Store store) => With(store, id, a =>
        {
            store.Automations.Remove(a);
            return Api.Done("Automation deleted.");
        }));
        group.MapGet("", (HttpRequest request, Store store) => Api.Paged(
            store.Automations.Select(a => new AutomationModels.AutomationResponseItem(a.Id, a.Description, a.Tournaments.Count, a.LastExecuted)),
            request, a => a.Description));
        group.MapGet("{id:guid}", (Guid id, Store store) => With(store, id, a => Api.Ok(new AutomationModels.GetAutomationByIdResponse(
            a.Id, a.Description, a.TemplateId, a.Version, a.DaysUntilDue, a.LastExecuted,
            store.Seed.Tournaments.Where(t => a.Tournaments.Contains(t.Id)).Select(ToItem).ToList(),
            a.Access.Select(ToAccess).ToList(), a.DataShares.Select(ToShare).ToList()))));
        group.MapGet("lookup/tournaments", (Store store) => Api.Ok(store.Seed.Tournaments.Select(ToItem).ToList()));
    }
}
