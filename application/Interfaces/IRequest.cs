namespace Welvevex.Matchreporting.Application.Interfaces;

/// <summary>
/// Marks a request that the client's endpoint classes can route to the web API.
/// </summary>
public interface IRequest
{
}
