/*
 * Registers hosted services in the DI container and drives their lifecycle. AddHostedService adds
 * each implementation as a singleton IHostedService. StartHost resolves all of them and calls
 * Start in registration order. StopHost resolves the same singletons and calls Stop in the reverse
 * order.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions
{
    /// <summary>
    /// Методы расширения хоста приложения
    /// </summary>
    internal static class AppHostExtension
    {
        public static IServiceCollection AddHostedService<THostedService>(this IServiceCollection services)
        where THostedService : class, IHostedService
        {
            if (services is null)
            {
                throw new ArgumentNullException();
            }

            // TryAddEnumerable skips the descriptor when the same IHostedService/implementation
            // pair is already registered, so repeated calls for one type register it only once.
            services.TryAddEnumerable(ServiceDescriptor.Singleton<IHostedService, THostedService>());
            return services;
        }

        /// <summary>
        /// Запускает хост
        /// </summary>
        public static void StartHost(this IServiceProvider services)
        {
            IHostedService[] startedServices = services.GetServices<IHostedService>().ToArray();
            foreach (var service in startedServices)
            {
                service.Start();
            }
        }

        /// <summary>
        /// Останавливает хост
        /// </summary>
        public static void StopHost(this IServiceProvider services)
        {
            IHostedService[] startedServices = services.GetServices<IHostedService>().ToArray();
            // Reversing the order lets a service that was started later stop before the services
            // started ahead of it.
            foreach (var service in startedServices.Reverse())
            {
                service.Stop();
            }

        }
    }
}
