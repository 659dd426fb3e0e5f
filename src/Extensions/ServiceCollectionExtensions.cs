/*
 * Registers the client's services in the dependency injection container, with AddApplicationLayer
 * as the entry point that calls the other two helpers. It adds one shared JsonSerializerOptions
 * instance, scoped preference managers and MediatR handlers from two assemblies with an error
 * pipeline behavior. It also adds every manager found by convention in the assembly of IManager.
 */
using Welvevex.Matchreporting.Application.Features.Administration.Templates.Commands;
using Welvevex.Matchreporting.Client.Infrastructure.Handlers;
using Welvevex.Matchreporting.Client.Infrastructure.Handlers.Administration;
using Welvevex.Matchreporting.Client.Infrastructure.Managers;
using Welvevex.Matchreporting.Client.Infrastructure.Managers.Preferences;
using Welvevex.Matchreporting.Infrastructure.Shared.Extensions;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Welvevex.Matchreporting.Client.Infrastructure.Managers.PageHistory;

namespace Welvevex.Matchreporting.Client.Infrastructure.Extensions
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// A public concrete class is registered as transient only when it implements an interface
        /// named "I" plus its own class name and that interface is assignable to IManager. So
        /// FooManager is bound to IFooManager : IManager, and classes without such an interface are
        /// ignored.
        /// </summary>
        private static IServiceCollection AddManagers(this IServiceCollection services)
        {
            var managers = typeof(IManager).Assembly.GetExportedTypes()
                 .Where(t => t.IsClass && !t.IsAbstract)
                 .Select(t => new
                 {
                     Service = t.GetInterface("I" + t.Name),
                     Implementation = t
                 })
               .Where(t => t.Service != null);

            var typeIManager = typeof(IManager);
            foreach (var manager in managers)
            {
                if (typeIManager.IsAssignableFrom(manager.Service))
                {
                    services.AddTransient(manager.Service, manager.Implementation);
                }
            }

            return services;
        }

        public static IServiceCollection AddJsonSerilizationSettings(this IServiceCollection services)
        {
            var jsonSerializerOptions = new JsonSerializerOptions();
            jsonSerializerOptions.ApplySharedOptions();
            // One options instance is shared by every consumer that resolves
            // JsonSerializerOptions.
            services.AddSingleton(jsonSerializerOptions);
            return services;
        }

        public static IServiceCollection AddApplicationLayer(this IServiceCollection services)
        {

            services.AddJsonSerilizationSettings();
            services.AddScoped<ClientPreferenceManager>();
            services.AddScoped<ViewMatchesComponentPreferenceManager>();
            services.AddScoped<DashboardFilterPreferenceManager>();
            services.AddMediatR(new Assembly[] {
                Assembly.GetAssembly(typeof(CreateOrEditTemplateCommand)),
                Assembly.GetAssembly(typeof(TemplateCommandHandler))
            });
            // Open generic registration, so the error behavior wraps the handling of every MediatR
            // request and response type pair.
            services.AddTransient(typeof(IPipelineBehavior<,>), typeof(ErrorPipelineBehavior<,>));
            services.AddManagers();
            // Singleton, so one instance lives for the whole container rather than one per scope.
            services.AddSingleton<PageHistoryManager>();
            return services;
        }
    }
}
