/*
 * Drives the administration side from end to end through the mediator of the shared host fixture:
 * reports, templates with their numbered snapshots, and automations that turn a snapshot into
 * reports for the matches of chosen tournaments. Each test builds its own data through commands
 * and reads it back through queries. Each then deletes or closes part of what it made and checks
 * the result. Because the fixture is shared, the tests search by names the other tests here don't
 * use, and they check a lower bound where reports from elsewhere could be counted.
 * CreateSnapshotAsync gives the report and automation tests a template snapshot to start from.
 */
using Welvevex.Matchreporting.Application.Features.Administration.Automations.Queries;
using Welvevex.Matchreporting.Application.Features.Administration.Reports.Commands;
using Welvevex.Matchreporting.Application.Features.Administration.Reports.Queries;
using Welvevex.Matchreporting.Application.Features.Administration.Templates.Commands;
using Welvevex.Matchreporting.Application.Features.Administration.Templates.Queries;
using Welvevex.Matchreporting.Application.Features.Reporting.Models;
using Welvevex.Matchreporting.Shared.Requests.Identity;
using AutomationCommands = Welvevex.Matchreporting.Application.Features.Administration.Automations.Commands;

namespace Welvevex.Matchreporting.Client.Infrastructure.Tests;

/// <summary>
/// The xUnit collection gives every class in "host" one HostFixture and runs those classes one
/// after another, so data made by one test stays visible to the others.
/// </summary>
[Collection("host")]
public class AdministrationJobTests
{
    private readonly HostFixture _fixture;

    public AdministrationJobTests(HostFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public async Task AdminManagesAReport()
    {
        var mediator = _fixture.Host().Mediator;
        var (templateId, version) = await CreateSnapshotAsync("Floodlights template", "Kick-off on time?");
        // The report is made for match 201, which the matches query below must find, and its title
        // is the term that GetPagedReportsQuery searches for.
        var reportId = (await mediator.Send(new CreateReportFromSnapshotCommand(templateId, version, 201, "Floodlights report"))).Data;
        // This form replaces the snapshot's question, and the Questions check after publishing
        // expects this list.
        var form = new List<QuestionModel> { new(Guid.NewGuid(), "Floodlights working?") };
        var due = new DateTime(2027, 3, 13, 0, 0, 0, DateTimeKind.Utc);

        Assert.True((await mediator.Send(new SetFormCommand(reportId, form))).Succeeded);
        // The true argument turns on late submission, which is read back as AllowLateSubmission.
        Assert.True((await mediator.Send(new SetOptionsCommand(reportId, true))).Succeeded);
        Assert.True((await mediator.Send(new SetDueDateCommand(reportId, due))).Succeeded);
        Assert.Equal("reporter", (await mediator.Send(new GiveAccessToPersonCommand(reportId, "reporter", ReportAccess.Answer))).Data.PersonId);
        await mediator.Send(new GiveAccessToRoleCommand(reportId, "Reviewer", ReportAccess.Review));
        // The Guest grant is there only to be revoked: revoking it returns the report id, and the
        // access check below expects only the other two grants.
        await mediator.Send(new GiveAccessToRoleCommand(reportId, "Guest", ReportAccess.Read));
        Assert.Equal(reportId, (await mediator.Send(new RevokeAccessFromRoleCommand(reportId, "Guest", ReportAccess.Read))).Data);
        // Revoking a grant that was never given must report failure.
        Assert.True((await mediator.Send(new RevokeAccessFromPersonCommand(reportId, "nobody", ReportAccess.Read))) is { Succeeded: false });
        // Two shares are added so that removing one by its id can be seen to leave exactly the
        // first.
        var share = (await mediator.Send(new AddDataShareCommand(reportId, "league-office"))).Data;
        var removedShare = (await mediator.Send(new AddDataShareCommand(reportId, "press"))).Data;
        Assert.True((await mediator.Send(new RemoveDataShareCommand(reportId, removedShare.Id))).Succeeded);
        // Publishing comes after every edit, so each setting above is checked as the published
        // report holds it.
        Assert.True((await mediator.Send(new PublishReportCommand(reportId))).Succeeded);

        var report = (await mediator.Send(new GetReportByIdQuery(reportId))).Data;
        Assert.Equal((ReportState.Published, due, true), (report.State, report.DueDate, report.AllowLateSubmission));
        Assert.Equal(form, report.Questions);
        // Each grant prints as its person or role, then its access kind, in the order the grants
        // were given.
        Assert.Equal(["reporter:Answer", "Reviewer:Review"], report.Access.Select(a => $"{a.PersonId ?? a.Role}:{a.Access}"));
        Assert.Equal(share, Assert.Single(report.DataShares));
        Assert.Contains((await mediator.Send(new GetPagedReportsQuery(1, 50, "Floodlights report"))).Data, r => r.Id == reportId);
        // Only matches dated from 1 January 2027 pass the filter, and the single one left must be
        // the match the report was made for.
        var matches = await mediator.Send(new GetPagedMatchesQuery(1, 10) { FromDate = new DateTime(2027, 1, 1) });
        Assert.Equal(201, Assert.Single(matches.Data).Id);
        // Only a lower bound is asserted, so other reports on match 201 in the shared fixture
        // still let the test pass.
        Assert.True(matches.Data[0].ReportCount >= 1);

        Assert.True((await mediator.Send(new CloseReportCommand(reportId))).Succeeded);
        Assert.Equal(reportId, (await mediator.Send(new DeleteReportCommand(reportId))).Data);
        // After deletion the id no longer resolves, so the lookup must fail.
        Assert.False((await mediator.Send(new GetReportByIdQuery(reportId))).Succeeded);
    }

    [Fact]
    public async Task AdminManagesTemplatesAndSnapshots()
    {
        var mediator = _fixture.Host().Mediator;
        var first = new List<QuestionModel> { new(Guid.NewGuid(), "Weather?") };
        // Both templates start with the same questions, and only this one gets snapshots, which is
        // what the WithSnapshotsOnly filter tells apart.
        var templateId = (await mediator.Send(new CreateOrEditTemplateCommand(null, "Weather template", "draft", first))).Data;
        // In a query string a bare '+' reads as a space, so the search for "unused+spare" below
        // finds this template only if the term arrives as written.
        var withoutSnapshot = (await mediator.Send(new CreateOrEditTemplateCommand(null, "Weather unused+spare", null, first))).Data;
        // A new template's first snapshot is version 1, and the one taken after the edit is
        // version 2.
        Assert.Equal(1, (await mediator.Send(new MakeSnapshotCommand(templateId))).Data.Version);
        var second = new List<QuestionModel> { new(Guid.NewGuid(), "Weather and pitch?") };
        // Passing an existing id edits that template in place and returns the same id instead of a
        // new one.
        Assert.Equal(templateId, (await mediator.Send(new CreateOrEditTemplateCommand(templateId, "Weather template v2", "final", second))).Data);
        Assert.Equal(2, (await mediator.Send(new MakeSnapshotCommand(templateId))).Data.Version);

        var all = await mediator.Send(new GetPagedTemplatesQuery(1, 10, "Weather"));
        var snapshotted = await mediator.Send(new GetPagedTemplatesQuery(1, 10, "Weather", WithSnapshotsOnly: true));
        // Both names contain "Weather", so the total is 2 although only one template has
        // snapshots.
        Assert.Equal(2, all.TotalCount);
        Assert.Equal(withoutSnapshot, Assert.Single((await mediator.Send(new GetPagedTemplatesQuery(1, 10, "unused+spare"))).Data).Id);
        Assert.Equal(templateId, Assert.Single(snapshotted.Data).Id);
        Assert.Equal("Weather template v2", (await mediator.Send(new GetTemplateByIdQuery(templateId))).Data.Name);
        // "Version desc" must put the newer snapshot first.
        var snapshots = await mediator.Send(new GetSnapshotsForTemplateQuery(templateId, OrderBy: ["Version desc"]));
        Assert.Equal([2, 1], snapshots.Data.Select(s => s.Version));
        // Snapshot 1 keeps the questions it was taken with, not the second list that the edit put
        // on the template.
        Assert.Equal(first, (await mediator.Send(new GetTemplateSnapshotByIdQuery(templateId, 1))).Data.Questions);

        // The template deleted here is the one without snapshots.
        Assert.True((await mediator.Send(new DeleteTemplateCommand(withoutSnapshot))).Succeeded);
        Assert.False((await mediator.Send(new GetTemplateByIdQuery(withoutSnapshot))).Succeeded);
    }

    [Fact]
    public async Task AdminManagesAndExecutesAnAutomation()
    {
        var mediator = _fixture.Host().Mediator;
        var (templateId, version) = await CreateSnapshotAsync("Cup template", "Fans behaviour?");
        // The last argument is the days until due: 3 here, then changed to 5 by the options
        // command and read back as DaysUntilDue.
        var automationId = (await mediator.Send(new AutomationCommands.CreateAutomationCommand("Cup automation", templateId, version, 3))).Data;
        Assert.True((await mediator.Send(new AutomationCommands.ChangeDescriptionCommand(automationId, "County cup automation"))).Succeeded);
        Assert.True((await mediator.Send(new AutomationCommands.UpdateAutomationOptionsCommand(automationId, templateId, version, 5))).Succeeded);
        // Adding a tournament answers with that tournament, whose name is checked.
        Assert.Equal("County Cup 2026", (await mediator.Send(new AutomationCommands.AddTournamentCommand(automationId, 3))).Data.Name);
        // Tournament 2 is added and removed again, so the automation ends with tournament 3 alone,
        // as TournamentCount 1 confirms below.
        await mediator.Send(new AutomationCommands.AddTournamentCommand(automationId, 2));
        Assert.True((await mediator.Send(new AutomationCommands.RemoveTournamentCommand(automationId, 2))).Succeeded);
        // The lookup lists tournaments in general, three of them, while the automation keeps only
        // one.
        Assert.Equal(3, (await mediator.Send(new GetTournamentsLookupQuery())).Data.Count());
        await mediator.Send(new AutomationCommands.GiveAccessToRoleCommand(automationId, "Reporter", ReportAccess.Answer));
        await mediator.Send(new AutomationCommands.GiveAccessToPersonCommand(automationId, "reviewer", ReportAccess.Review));
        // With the person grant revoked, only the Reporter role grant is left to pass on to the
        // reports.
        Assert.True((await mediator.Send(new AutomationCommands.RevokeAccessFromPersonCommand(automationId, "reviewer", ReportAccess.Review))).Succeeded);
        var share = (await mediator.Send(new AutomationCommands.AddDataShareCommand(automationId, "cup-committee"))).Data;
        // Removing a share by an unknown id has a result that is not checked; the cup-committee
        // share must still be there afterwards.
        await mediator.Send(new AutomationCommands.RemoveDataShareCommand(automationId, Guid.NewGuid()));

        Assert.Equal(automationId, (await mediator.Send(new AutomationCommands.ExecuteAutomationCommand(automationId))).Data);
        // The second execution must not add reports: the search below expects exactly one report
        // each for matches 301 and 302.
        await mediator.Send(new AutomationCommands.ExecuteAutomationCommand(automationId));
        // Reports are found by the automation's changed description and ordered by MatchId, so
        // reports[0] is the report for match 301.
        var reports = (await mediator.Send(new GetPagedReportsQuery(1, 10, "County cup automation", ["MatchId"]))).Data;
        Assert.Equal([301, 302], reports.Select(r => r.MatchId));
        // DateTime equality compares only ticks and ignores Kind, so this Unspecified value
        // matches a UTC due date with the same ticks.
        Assert.Equal(new DateTime(2026, 4, 16, 14, 0, 0), reports[0].DueDate);
        var report = (await mediator.Send(new GetReportByIdQuery(reports[0].Id))).Data;
        // The reports carry the automation's remaining grant and its data share.
        Assert.Equal("Reporter", Assert.Single(report.Access).Role);
        Assert.Equal("cup-committee", Assert.Single(report.DataShares).Recipient);

        var automation = (await mediator.Send(new GetAutomationByIdQuery(automationId))).Data;
        Assert.Equal(("County cup automation", 5, 3), (automation.Description, automation.DaysUntilDue, Assert.Single(automation.Tournaments).Id));
        Assert.Equal(share, Assert.Single(automation.DataShares));
        Assert.Equal(1, Assert.Single((await mediator.Send(new GetPagedAutomationQuery(1, 10, "cup automation"))).Data).TournamentCount);
        Assert.True((await mediator.Send(new AutomationCommands.DeleteAutomationCommand(automationId))).Succeeded);
        // After deletion, the same search finds nothing.
        Assert.Empty((await mediator.Send(new GetPagedAutomationQuery(1, 10, "cup automation"))).Data);
    }

    /// <summary>
    /// Creates a template with one question and takes its first snapshot, returning the template id
    /// and version number that a report or an automation refers to.
    /// </summary>
    private async Task<(Guid TemplateId, int Version)> CreateSnapshotAsync(string name, string question)
    {
        var mediator = _fixture.Host().Mediator;
        var templateId = (await mediator.Send(new CreateOrEditTemplateCommand(null, name, null, [new(Guid.NewGuid(), question)]))).Data;
        return (templateId, (await mediator.Send(new MakeSnapshotCommand(templateId))).Data.Version);
    }
}
