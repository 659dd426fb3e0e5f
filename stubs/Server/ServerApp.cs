// Part of the stand-in for the app's web API: start-up, bearer check, audit trail, and the user,
// audit and match data routes.
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Sas;
using Welvevex.Matchreporting.Application.Features.Matchdata.Queries;
using Welvevex.Matchreporting.Application.Responses.Audit;
using Welvevex.Matchreporting.Infrastructure.Shared.Extensions;
using Welvevex.Matchreporting.Shared.Requests.Identity;

namespace Stubs.Server;

public static class ServerApp
{
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.ApplySharedOptions());
        builder.Services.AddSingleton(_ => Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json")));
        builder.Services.AddSingleton(sp => new FileStore(builder.Configuration.GetSection("Azurite")));

        var app = builder.Build();
        var gate = new SemaphoreSlim(1);
        app.Use(async (context, next) =>
        {
            // One request at a time, so the in-memory store needs no further locking.
            await gate.WaitAsync();
            try
            {
                var store = context.RequestServices.GetRequiredService<Store>();
                if (!context.Request.Path.Value!.EndsWith("/download"))
                {
                    var token = context.Request.Headers.Authorization.ToString().Replace("Bearer ", "");
                    var user = store.Seed.Users.FirstOrDefault(u => u.Token == token);
                    if (user == null)
                    {
                        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                        return;
                    }

                    context.Items[nameof(User)] = user;
                    store.Audits.Add(new AuditResponse(store.Audits.Count + 1, user.Id, context.Request.Method,
                        context.Request.Path + context.Request.QueryString, DateTime.UtcNow));
                }

                await next();
            }
            finally
            {
                gate.Release();
            }
        });

        MapUserAndAudit(app);
        MapMatchdata(app);
        ReportingRoutes.Map(app);
        AdministrationRoutes.Map(app);
        ClubcenterRoutes.Map(app);
        return app;
    }

    private static void MapUserAndAudit(WebApplication app)
    {
        app.MapGet("api/user/permissions", (HttpContext context) => Api.Ok(context.CurrentUser().Claims));
        app.MapGet("api/user/permissions/{reportId:guid}", (Guid reportId, HttpContext context, Store store) =>
        {
            var report = store.Reports.FirstOrDefault(r => r.Id == reportId);
            if (report == null)
            {
                return Api.Fail("Report not found.");
            }

            var access = store.AccessOf(context.CurrentUser(), report);
            return Api.Ok(new ReportAccessPermissions
            {
                ReportId = reportId,
                CanRead = access.Count > 0,
                CanAnswer = access.Contains(ReportAccess.Answer),
                CanReview = access.Contains(ReportAccess.Review)
            });
        });
        app.MapGet("api/audits", (HttpContext context, Store store) =>
            Api.Ok(store.Audits.Where(a => a.UserId == context.CurrentUser().Id).ToList()));
        app.MapGet("api/audits/export", (HttpContext context, Store store) =>
            Api.Ok(string.Join('\n', store.Audits.Where(a => a.UserId == context.CurrentUser().Id)
                .Select(a => $"{a.Id};{a.DateTime:O};{a.Type};{a.Path}").Prepend("Id;DateTime;Type;Path"))));
    }

    private static void MapMatchdata(WebApplication app)
    {
        var group = app.MapGroup("api/v1/matchdata");
        group.MapGet("matches", (int? tournamentId, HttpRequest request, Store store) => Api.Paged(
            store.Seed.Matches.Where(m => tournamentId == null || m.TournamentId == tournamentId)
                .Select(m => new GetPagedMatchesResponse(m.Id, m.TournamentId, m.Matchday, m.Date, m.HomeTeam, m.AwayTeam)),
            request, m => $"{m.HomeTeam} {m.AwayTeam}"));
        group.MapGet("matches/{id:int}", (int id, Store store) =>
        {
            if (store.FindMatch(id) is not { } m)
            {
                return Api.Fail("Match not found.");
            }

            var t = store.TournamentOf(m);
            return Api.Ok(new GetMatchByIdResponse(m.Id, t.Id, t.Name, t.LeagueId, t.Season, m.Matchday, m.Date, m.HomeTeam, m.AwayTeam));
        });
        group.MapGet("tournaments", (HttpRequest request, Store store) => Api.Paged(
            store.Seed.Tournaments.Select(t => new GetPagedTournamentsResponse(t.Id, t.Name, t.LeagueId, t.Season, store.Seed.Matches.Count(m => m.TournamentId == t.Id))),
            request, t => t.Name));
    }
}

/// <summary>
/// Makes signed links to report files in the blob storage that Azurite serves.
/// </summary>
public class FileStore
{
    private readonly BlobContainerClient _container;

    public FileStore(IConfiguration settings)
    {
        var credential = new StorageSharedKeyCredential(settings["AccountName"], settings["AccountKey"]);
        _container = new BlobServiceClient(new Uri(settings["BlobEndpoint"]!), credential).GetBlobContainerClient("reports");
    }

    public Uri GetLink(string blobName, BlobSasPermissions permissions)
    {
        _container.CreateIfNotExists();
        return _container.GetBlobClient(blobName).GenerateSasUri(permissions, DateTimeOffset.UtcNow.AddHours(1));
    }
}
