/*
 * Maps administration requests to relative API route strings for reports, templates and
 * automations. Each nested class has a GetRoute that pattern-matches the concrete request type and
 * builds the path, inserting ids from the request. Paged and filtered queries add a query string
 * built through the extension chain that begins with StartQueryParams and ends with
 * EndQueryParams. Any request type without an arm throws NotImplementedException, so each new
 * command or query needs a matching arm here.
 */
using Welvevex.Matchreporting.Application.Features.Administration.Automations.Commands;
using Welvevex.Matchreporting.Application.Features.Administration.Automations.Queries;
using Welvevex.Matchreporting.Application.Features.Administration.Reports.Commands;
using Welvevex.Matchreporting.Application.Features.Administration.Reports.Queries;
using Welvevex.Matchreporting.Application.Features.Administration.Templates.Commands;
using Welvevex.Matchreporting.Application.Features.Administration.Templates.Queries;
using Welvevex.Matchreporting.Application.Interfaces;
using System;
using Welvevex.Matchreporting.Client.Infrastructure.Extensions;
using ReportCommands = Welvevex.Matchreporting.Application.Features.Administration.Reports.Commands;
using AutomationCommands = Welvevex.Matchreporting.Application.Features.Administration.Automations.Commands;

namespace Welvevex.Matchreporting.Client.Infrastructure.Routes
{
    /// <summary>
    /// The Reports and Automations command namespaces both define GiveAccessToPersonCommand,
    /// GiveAccessToRoleCommand, the two Revoke commands and the two DataShare commands under the
    /// same names. Both namespaces are imported, so those arms go through the ReportCommands and
    /// AutomationCommands aliases, because an unqualified name would be ambiguous.
    /// </summary>
    public static class AdministrationEndpoint
    {
        /// <summary>
        /// Route builder for report requests, plus fixed routes for the generated Word documents of
        /// a match.
        /// </summary>
        public static class Reports
        {
            /// <summary>
            /// Most report commands embed ReportId in the path. For example, SetDueDateCommand with
            /// ReportId 42 gives api/v1/administration/reports/42/duedate. The revoke commands also
            /// put the person id or role and the access value into the path. DeleteReportCommand
            /// and GetReportByIdQuery produce the identical path.
            /// </summary>
            public static string GetRoute(IRequest request)
            {
                // The arms are tested top to bottom. GetPagedMatchesQuery adds paging, ordering
                // and search, then fromDate and toDate as year-month-day strings. A missing date
                // reaches AppendQueryParam as null through the null-conditional call.
                return request switch
                {
                    #region Commands

                    CreateReportFromSnapshotCommand => "api/v1/administration/reports/create",
                    CreateReportFromFormCommand => "api/v1/administration/reports/createform",
                    SetFormCommand command => $"api/v1/administration/reports/{command.ReportId}/form",
                    SetOptionsCommand command => $"api/v1/administration/reports/{command.ReportId}/options",
                    SetDueDateCommand command => $"api/v1/administration/reports/{command.ReportId}/duedate",
                    ReportCommands.GiveAccessToPersonCommand command => $"api/v1/administration/reports/{command.ReportId}/access/person",
                    ReportCommands.GiveAccessToRoleCommand command => $"api/v1/administration/reports/{command.ReportId}/access/role",
                    ReportCommands.RevokeAccessFromPersonCommand command => $"api/v1/administration/reports/{command.ReportId}/access/person/{command.PersonId}/{command.Access}",
                    ReportCommands.RevokeAccessFromRoleCommand command => $"api/v1/administration/reports/{command.ReportId}/access/role/{command.Role}/{command.Access}",
                    ReportCommands.AddDataShareCommand command => $"api/v1/administration/reports/{command.ReportId}/datashare/add",
                    ReportCommands.RemoveDataShareCommand command => $"api/v1/administration/reports/{command.ReportId}/datashare/remove",
                    PublishReportCommand command => $"api/v1/administration/reports/{command.ReportId}/publish",
                    CloseReportCommand command => $"api/v1/administration/reports/{command.ReportId}/close",
                    DeleteReportCommand command => $"api/v1/administration/reports/{command.ReportId}",

                    #endregion Commands

                    #region Queries

                    GetReportByIdQuery query => $"api/v1/administration/reports/{query.ReportId}",
                    GetPagedMatchesQuery query => "api/v1/administration/reports/matches"
                        .StartQueryParams()
                        .AppendPaging(query.PageNumber, query.PageSize)
                        .AppendOrderBy(query.OrderBy)
                        .AppendSearch(query.SearchString)
                        .AppendQueryParam("fromDate", query.FromDate?.ToString("yyyy-MM-dd"))
                        .AppendQueryParam("toDate", query.ToDate?.ToString("yyyy-MM-dd"))
                        .EndQueryParams(),
                    GetPagedReportsQuery query => "api/v1/administration/reports"
                        .StartQueryParams()
                        .AppendPaging(query.PageNumber, query.PageSize)
                        .AppendOrderBy(query.OrderBy)
                        .AppendSearch(query.SearchString)
                        .EndQueryParams(),

                    #endregion Queries

                    _ => throw new NotImplementedException("Route does not exist."),
                };
            }

            /// <summary>
            /// Route for the match overview document; matchId 7 gives
            /// api/v1/administration/reports/documents/7/matchoverview.
            /// </summary>
            public static string GetWordDocumentMatchoverviewRoute(int matchId)
            {
                return $"api/v1/administration/reports/documents/{matchId}/matchoverview";
            }

            /// <summary>
            /// Same documents route, ending in indictment/hometeam.
            /// </summary>
            public static string GetWordDocumentIndicmentHomeTeamRoute(int matchId)
            {
                return $"api/v1/administration/reports/documents/{matchId}/indictment/hometeam";
            }

            /// <summary>
            /// Same documents route, ending in indictment/awayteam.
            /// </summary>
            public static string GetWordDocumentIndicmentAwayTeamRoute(int matchId)
            {
                return $"api/v1/administration/reports/documents/{matchId}/indictment/awayteam";
            }
        }

        /// <summary>
        /// Route builder for template and template snapshot requests.
        /// </summary>
        public static class Templates
        {
            /// <summary>
            /// Creation and editing share one command type, so the route depends on whether the
            /// command carries a TemplateId.
            /// </summary>
            public static string GetRoute(IRequest request)
            {
                // A null TemplateId routes to templates/create, while TemplateId 5 routes to
                // templates/5/edit. The paged list adds a withSnapshotsOnly parameter after the
                // usual paging, ordering and search. The snapshot list takes search and ordering
                // but no paging. A single snapshot is addressed by TemplateId and Version.
                return request switch
                {
                    #region Commands

                    CreateOrEditTemplateCommand command => command.TemplateId == null
                        ? "api/v1/administration/templates/create"
                        : $"api/v1/administration/templates/{command.TemplateId}/edit",
                    MakeSnapshotCommand command => $"api/v1/administration/templates/{command.TemplateId}/makesnapshot",
                    DeleteTemplateCommand command => $"api/v1/administration/templates/{command.TemplateId}",

                    #endregion Commands

                    #region Queries

                    GetPagedTemplatesQuery query => "api/v1/administration/templates"
                        .StartQueryParams()
                        .AppendPaging(query.PageNumber, query.PageSize)
                        .AppendOrderBy(query.OrderBy)
                        .AppendSearch(query.SearchString)
                        .AppendQueryParam("withSnapshotsOnly", query.WithSnapshotsOnly)
                        .EndQueryParams(),
                    GetSnapshotsForTemplateQuery query => $"api/v1/administration/templates/{query.TemplateId}/snapshots"
                        .StartQueryParams()
                        .AppendSearch(query.SearchString)
                        .AppendOrderBy(query.OrderBy)
                        .EndQueryParams(),
                    GetTemplateByIdQuery query => $"api/v1/administration/templates/{query.TemplateId}",
                    GetTemplateSnapshotByIdQuery query => $"api/v1/administration/templates/{query.TemplateId}/snapshot/{query.Version}",

                    #endregion Queries

                    _ => throw new NotImplementedException("Route does not exist."),
                };
            }
        }

        /// <summary>
        /// Route builder for automation requests and their tournament lookup.
        /// </summary>
        public static class Automations
        {
            /// <summary>
            /// Mirrors the report routes, with AutomationId in place of ReportId.
            /// </summary>
            public static string GetRoute(IRequest request)
            {
                // AddTournamentCommand and RemoveTournamentCommand produce the same path with
                // AutomationId and TournamentId. DeleteAutomationCommand and
                // GetAutomationByIdQuery also share a path. The paged query has paging, ordering
                // and search only. The tournaments lookup is a fixed path that takes nothing from
                // the request.
                return request switch
                {
                    #region Commands

                    CreateAutomationCommand => "api/v1/administration/automations/create",
                    ChangeDescriptionCommand command => $"api/v1/administration/automations/{command.AutomationId}/changedescription",
                    UpdateAutomationOptionsCommand command => $"api/v1/administration/automations/{command.AutomationId}/updateoptions",
                    ExecuteAutomationCommand command => $"api/v1/administration/automations/{command.AutomationId}/execute",
                    AddTournamentCommand command => $"api/v1/administration/automations/{command.AutomationId}/tournaments/{command.TournamentId}",
                    RemoveTournamentCommand command => $"api/v1/administration/automations/{command.AutomationId}/tournaments/{command.TournamentId}",
                    AutomationCommands.GiveAccessToPersonCommand command => $"api/v1/administration/automations/{command.AutomationId}/access/person",
                    AutomationCommands.GiveAccessToRoleCommand command => $"api/v1/administration/automations/{command.AutomationId}/access/role",
                    AutomationCommands.RevokeAccessFromPersonCommand command => $"api/v1/administration/automations/{command.AutomationId}/access/person/{command.PersonId}/{command.Access}",
                    AutomationCommands.RevokeAccessFromRoleCommand command => $"api/v1/administration/automations/{command.AutomationId}/access/role/{command.Role}/{command.Access}",
                    AutomationCommands.AddDataShareCommand command => $"api/v1/administration/automations/{command.AutomationId}/datashare/add",
                    AutomationCommands.RemoveDataShareCommand command => $"api/v1/administration/automations/{command.AutomationId}/datashare/remove",
                    DeleteAutomationCommand command => $"api/v1/administration/automations/{command.AutomationId}",

                    #endregion Commands

                    #region Queries

                    GetPagedAutomationQuery query => "api/v1/administration/automations"
                        .StartQueryParams()
                        .AppendPaging(query.PageNumber, query.PageSize)
                        .AppendOrderBy(query.OrderBy)
                        .AppendSearch(query.SearchString)
                        .EndQueryParams(),
                    GetAutomationByIdQuery query => $"api/v1/administration/automations/{query.AutomationId}",

                    #endregion Queries

                    #region Lookup

                    GetTournamentsLookupQuery => "api/v1/administration/automations/lookup/tournaments",

                    #endregion Lookup

                    _ => throw new NotImplementedException("Route does not exist."),
                };
            }
        }
    }
}
