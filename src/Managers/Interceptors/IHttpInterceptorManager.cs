using System.Threading.Tasks;
using Toolbelt.Blazor;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Interceptors
{
    /// <summary>
    /// Hooks into the interceptor's request events. RegisterEvent and DisposeEvent are meant to be
    /// called as a pair.
    /// </summary>
    public interface IHttpInterceptorManager : IManager
    {
        void RegisterEvent();

        /// <summary>
        /// Is invoked before every http call and adds the Bearer credential and additional headers.
        /// </summary>
        Task InterceptBeforeHttpAsync(object sender, HttpClientInterceptorEventArgs e);

        /// <summary>
        /// Detaches the handler so requests made after the component is disposed are no longer
        /// intercepted.
        /// </summary>
        void DisposeEvent();
    }
}
