/*
 * Maps each request object to the relative API path that serves it, so callers pass a command or
 * query and get back the route to send. Most routes are built by putting the request's ids into
 * the path. The paged queries add a query string through chained extension methods, and file
 * routes are built directly from ids.
 */
using System;
using Welvevex.Matchreporting.Client.Infrastructure.Extensions;

namespace Welvevex.Matchreporting.Client.Infrastructure.Routes
{
    public static class ReportingEndpoint
    {
        /// <summary>
        /// Returns a relative path such as "api/v1/reports/{id}/state" for the given request. For
        /// GetPagedMatchesQuery the query string is built in a fixed order: paging, order-by,
        /// leagueId, season, matchday and search, then fromDate and toDate formatted as yyyy-MM-dd.
        /// The ?. gives null when a date is unset.
        /// </summary>
        public static string GetRoute(Application.Interfaces.IRequest request)
        {
            // Arms are chosen by the request's runtime type, and any other type reaches the
            // discard and throws NotImplementedException. AddOrEditAnswerCommand uses one arm for
            // both cases. With an AnswerId the path ends in that answer's id, addressing an
            // existing answer; without one it ends at /answer.
            return request switch
            {
                Application.Features.Reporting.Commands.CloseReportCommand e
                    => $"api/v1/reports/{e.ReportId}/close",
                Application.Features.Reporting.Commands.SubmitReportCommand e
                    => $"api/v1/reports/{e.ReportId}/submit",
                Application.Features.Reporting.Commands.UnSubmitReportCommand e
                    => $"api/v1/reports/{e.ReportId}/unsubmit",
                Application.Features.Reporting.Commands.AddOrEditAnswerCommand e
                    => e.AnswerId.HasValue
                        ? $"api/v1/reports/{e.ReportId}/question/{e.QuestionId}/answer/{e.AnswerId}"
                        : $"api/v1/reports/{e.ReportId}/question/{e.QuestionId}/answer",
                Application.Features.Reporting.Commands.CreateNewFileSASCommand e
                    => $"api/v1/reports/{e.ReportId}/files/createsas",
                Application.Features.Reporting.Commands.DeleteAnswerCommand e
                    => $"api/v1/reports/{e.ReportId}/question/{e.QuestionId}/answer/{e.AnswerId}",
                Application.Features.Reporting.Commands.ReviewQuestionCommand e
                    => $"api/v1/reports/{e.ReportId}/question/{e.QuestionId}/review/{e.AnswerId}",
                Application.Features.Reporting.Queries.GetReportByIdQuery e
                    => $"api/v1/reports/{e.ReportId}",
                Application.Features.Reporting.Queries.GetReportStateQuery e
                    => $"api/v1/reports/{e.ReportId}/state",
                Application.Features.Reporting.Queries.GetQuestionReviewByIdQuery e
                    => $"api/v1/reports/{e.ReportId}/question/{e.QuestionId}/review",
                Application.Features.Reporting.Queries.GetQuestionAnswersByIdQuery e
                    => $"api/v1/reports/{e.ReportId}/question/{e.QuestionId}/answer",
                Application.Features.Reporting.Queries.GetPreviousQuestionAnswersByIdQuery e
                    => $"api/v1/reports/{e.ReportId}/question/{e.QuestionId}/answer/previous",
                Application.Features.Reporting.Queries.GetLeaguesQuery
                    => "api/v1/reports/leagues",
                Application.Features.Reporting.Queries.GetPagedMatchesQuery e
                    => "api/v1/reports/matches"
                        .StartQueryParams()
                        .AppendPaging(e.PageNumber, e.PageSize)
                        .AppendOrderBy(e.OrderBy)
                        .AppendQueryParam("leagueId", e.LeagueId)
                        .AppendQueryParam("season", e.Season)
                        .AppendQueryParam("matchday", e.Matchday)
                        .AppendSearch(e.SearchString)
                        .AppendQueryParam("fromDate", e.FromDate?.ToString("yyyy-MM-dd"))
                        .AppendQueryParam("toDate", e.ToDate?.ToString("yyyy-MM-dd"))
                        .EndQueryParams(),
                Application.Features.Reporting.Queries.GetPagedReportsQuery e
                    => "api/v1/reports"
                        .StartQueryParams()
                        .AppendPaging(e.PageNumber, e.PageSize)
                        .AppendOrderBy(e.OrderBy)
                        .AppendSearch(e.SearchString)
                        .EndQueryParams(),
                Application.Features.Reporting.Queries.GetReportsByMatchIdQuery e
                    => $"api/v1/reports/matches/{e.MatchId}",
                _ => throw new NotImplementedException("Route does not exist.")
            };
        }

        /// <summary>
        /// Plain file route that carries the file id as the last path segment.
        /// </summary>
        public static string GetFileRoute(Guid reportId, Guid fileId)
        {
            return $"api/v1/reports/{reportId}/files/{fileId}";
        }

        /// <summary>
        /// The URL encoded filename becomes the last path segment, and the id is sent as the fileId
        /// query parameter instead.
        /// </summary>
        public static string GetFileRoute(Guid reportId, Guid fileId, string filename)
        {
            // Example: the filename "match report.pdf" becomes "match%20report.pdf", so spaces and
            // reserved characters such as / or ? cannot break the path or start the query early.
            return $"api/v1/reports/{reportId}/files/{Uri.EscapeDataString(filename)}?fileId={fileId}";
        }
    }
}
