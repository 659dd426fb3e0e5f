/*
 * Result wrappers that the requests return: a Succeeded flag with a list of Messages, plus Data in
 * the generic forms. IResult<T> is covariant in T, so for reference types an IResult of a derived
 * type can be used where an IResult of its base is expected. PaginatedResult holds one page as a
 * List<T> along with the totals.
 */
namespace Welvevex.Matchreporting.Application.Wrapper;

public interface IResult
{
    List<string> Messages { get; set; }

    bool Succeeded { get; set; }
}

public interface IResult<out T> : IResult
{
    T Data { get; }
}

public class Result : IResult
{
    public List<string> Messages { get; set; } = new();

    public bool Succeeded { get; set; }

    /// <summary>
    /// Succeeded stays at its default false, and the message goes into the list created by the
    /// property initializer.
    /// </summary>
    public static Result Fail(string message) => new() { Messages = { message } };

    public static Result Success(string message) => new() { Succeeded = true, Messages = { message } };
}

public class Result<T> : Result, IResult<T>
{
    public T Data { get; set; } = default!;

    /// <summary>
    /// Sets Data and Succeeded but leaves Messages empty.
    /// </summary>
    public static Result<T> Success(T data) => new() { Succeeded = true, Data = data };
}

/// <summary>
/// One page of a list, with the paging data the server computed for the whole list.
/// </summary>
public class PaginatedResult<T> : Result
{
    public List<T> Data { get; set; } = new();

    public int CurrentPage { get; set; }

    public int PageSize { get; set; }

    public int TotalCount { get; set; }

    public int TotalPages { get; set; }

    /// <summary>
    /// TotalPages rounds up, so 23 items with pageSize 10 gives 2.3, then 3. A pageSize of zero or
    /// less gives 0 instead of dividing by zero, and a totalCount of 0 also gives 0.
    /// </summary>
    public static PaginatedResult<T> Success(List<T> data, int totalCount, int pageNumber, int pageSize) => new()
    {
        Succeeded = true,
        Data = data,
        CurrentPage = pageNumber,
        PageSize = pageSize,
        TotalCount = totalCount,
        TotalPages = pageSize > 0 ? (int)Math.Ceiling(totalCount / (double)pageSize) : 0
    };
}
