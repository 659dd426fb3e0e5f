// Part of the stand-in for the app's web API: the answers in the library's result shapes, and the
// search, order and paging that list routes apply as their queries ask.
using System.Reflection;
using System.Text.Json;
using Welvevex.Matchreporting.Application.Wrapper;
using Welvevex.Matchreporting.Infrastructure.Shared.Extensions;
using HttpResult = Microsoft.AspNetCore.Http.IResult;

namespace Stubs.Server;

public static class Api
{
    public static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web).ApplySharedOptions();

    public static HttpResult Ok<T>(T data) => Results.Json(Result<T>.Success(data), Json);

    public static HttpResult Done(string message) => Results.Json(Result.Success(message), Json);

    public static HttpResult Fail(string message) => Results.Json(Result.Fail(message), Json);

    public static User CurrentUser(this HttpContext context) => (User)context.Items[nameof(User)]!;

    /// <summary>
    /// Keeps the items whose text holds the searchString query value, then orders them by the
    /// orderBy query value, such as "Date desc,Title".
    /// </summary>
    public static IEnumerable<T> Query<T>(IEnumerable<T> items, HttpRequest request, Func<T, string> searchText)
    {
        string? search = request.Query["searchString"];
        if (!string.IsNullOrWhiteSpace(search))
        {
            items = items.Where(i => searchText(i).Contains(search, StringComparison.OrdinalIgnoreCase));
        }

        IOrderedEnumerable<T>? ordered = null;
        foreach (var clause in request.Query["orderBy"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var parts = clause.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var property = typeof(T).GetProperty(parts[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null)
            {
                continue;
            }

            var descending = parts.Length > 1 && parts[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
            Func<T, object?> key = i => property.GetValue(i);
            ordered = ordered == null
                ? (descending ? items.OrderByDescending(key) : items.OrderBy(key))
                : (descending ? ordered.ThenByDescending(key) : ordered.ThenBy(key));
        }

        return ordered ?? items;
    }

    /// <summary>
    /// Searches and orders as Query does, then returns the page that pageNumber and pageSize ask for.
    /// </summary>
    public static HttpResult Paged<T>(IEnumerable<T> items, HttpRequest request, Func<T, string> searchText)
    {
        var all = Query(items, request, searchText).ToList();
        var pageNumber = int.TryParse(request.Query["pageNumber"], out var n) && n > 0 ? n : 1;
        var pageSize = int.TryParse(request.Query["pageSize"], out var s) && s > 0 ? s : 10;
        var page = all.Skip((pageNumber - 1) * pageSize).Take(pageSize).ToList();
        return Results.Json(PaginatedResult<T>.Success(page, all.Count, pageNumber, pageSize), Json);
    }
}
