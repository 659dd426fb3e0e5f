namespace Welvevex.Matchreporting.Client.Infrastructure.Managers
{
    /// <summary>
    /// Marks a manager interface, so that AddApplicationLayer registers its implementation.
    /// </summary>
    public interface IManager
    {
    }
}
