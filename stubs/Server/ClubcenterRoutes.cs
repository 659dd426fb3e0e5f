// Part of the stand-in for the app's web API: the club center's download items, their files and
// one-off download tokens.
using System.Security.Cryptography;
using Welvevex.Matchreporting.Application.Features.Clubcenter.Commands;
using Welvevex.Matchreporting.Application.Features.Clubcenter.Models;
using HttpResult = Microsoft.AspNetCore.Http.IResult;

namespace Stubs.Server;

public static class ClubcenterRoutes
{
    public static void Map(WebApplication app)
    {
        var group = app.MapGroup("api/v1/clubcenter/downloaditems");

        HttpResult With(HttpContext context, Store store, Guid id, Func<DownloadItem, HttpResult> action) =>
            store.DownloadItems.FirstOrDefault(i => i.Id == id && MaySee(context.CurrentUser(), i)) is { } item ? action(item) : Api.Fail("Download item not found.");

        group.MapGet("", (HttpContext context, Store store) => Api.Ok(store.DownloadItems.Where(i => MaySee(context.CurrentUser(), i))
            .GroupBy(i => i.Category).Select(g => new GetDownloadItemCollectionResponse(g.Key, g.Select(ToResponse).ToList())).ToList()));
        group.MapPost("", async (HttpRequest request, Store store) =>
        {
            var form = await request.ReadFormAsync();
            string title = form["Title"].ToString(), category = form["Category"].ToString();
            if (string.IsNullOrWhiteSpace(title) || string.IsNullOrWhiteSpace(category) || form.Files["Content"] is not { } file)
            {
                return Api.Fail("A title, a category and a file are required.");
            }

            var item = new DownloadItem
            {
                Title = title,
                Category = category,
                Description = form["Description"].FirstOrDefault(),
                AccessRoles = form["AccessRoles"].Select(r => r!).ToList(),
                Filename = file.FileName,
                ContentType = file.ContentType,
                Content = await ReadAsync(file)
            };
            store.DownloadItems.Add(item);
            return Api.Ok(ToResponse(item));
        });
        group.MapPost("{id:guid}/details", (Guid id, ChangeDownloadItemDetailsCommand c, HttpContext context, Store store) => With(context, store, id, i =>
        {
            if (string.IsNullOrWhiteSpace(c.Title) || string.IsNullOrWhiteSpace(c.Category))
            {
                return Api.Fail("A title and a category are required.");
            }

            (i.Title, i.Category, i.Description, i.AccessRoles) = (c.Title, c.Category, c.Description, c.AccessRoles);
            return Api.Ok(ToResponse(i));
        }));
        group.MapPost("{id:guid}/file", async (Guid id, HttpContext context, Store store) =>
        {
            var form = await context.Request.ReadFormAsync();
            if (form.Files["Content"] is not { } file || form["DownloadItemId"] != id.ToString())
            {
                return Api.Fail("The file of this download item is required.");
            }

            var content = await ReadAsync(file);
            return With(context, store, id, i =>
            {
                (i.Filename, i.ContentType, i.Content) = (file.FileName, file.ContentType, content);
                return Api.Ok(ToResponse(i));
            });
        });
        group.MapDelete("{id:guid}", (Guid id, HttpContext context, Store store) => With(context, store, id, i =>
        {
            store.DownloadItems.Remove(i);
            return Api.Done("Download item deleted.");
        }));
        group.MapPost("{id:guid}/accesstoken", (Guid id, HttpContext context, Store store) => With(context, store, id, i =>
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            store.DownloadTokens[token] = i.Id;
            return Api.Ok(token);
        }));
        group.MapGet("{id:guid}/download", (Guid id, string? token, Store store) =>
        {
            // The token is good for one download of the item it was made for.
            if (token == null || !store.DownloadTokens.Remove(token, out var itemId) || itemId != id
                || store.DownloadItems.FirstOrDefault(i => i.Id == id) is not { } item)
            {
                return Results.Unauthorized();
            }

            return Results.File(item.Content, item.ContentType, item.Filename);
        });
    }

    // An administrator sees and manages every item; AccessRoles decide who else sees it (none: everyone).
    private static bool MaySee(User user, DownloadItem item) =>
        user.Roles.Contains("Admin") || item.AccessRoles.Count == 0 || item.AccessRoles.Intersect(user.Roles).Any();

    private static DownloadItemResponse ToResponse(DownloadItem i) =>
        new(i.Id, i.Title, i.Category, i.Description, i.AccessRoles, i.Filename, i.ContentType, i.Content.LongLength);

    private static async Task<byte[]> ReadAsync(IFormFile file)
    {
        using var memory = new MemoryStream();
        await file.CopyToAsync(memory);
        return memory.ToArray();
    }
}
