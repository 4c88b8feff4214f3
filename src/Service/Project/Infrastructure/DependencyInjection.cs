/*
 * Builds the plugin's dependency container. The constructor registers the settings, factory,
 * processor, helper, context wrapper, cash register and storage as singletons, adds Subscription
 * as a hosted service, builds the provider and starts the host at once. Dispose stops the host and
 * then disposes the provider, catching and logging failures of each step separately so that a
 * failed stop still lets disposal run.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.CashRegisterFactory;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.ChequeTaskProcessor;
using Brarovo.Front.Api.Devices;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project.Infrastructure
{
    internal class DependencyInjection : IDisposable
    {
        private readonly ILog _log = PluginContext.Log;
        /// <summary>
        /// Owns every registered singleton; disposing it in Dispose releases the disposable ones.
        /// </summary>
        internal readonly ServiceProvider Services;

        internal DependencyInjection()
        {
            var serviceCollection = new ServiceCollection();

            RegisterServices(serviceCollection);

            Services = serviceCollection.BuildServiceProvider();
            // Started inside the constructor, so the container is live as soon as construction
            // returns.
            Services.StartHost();
        }

        private void RegisterServices(IServiceCollection services)
        {
            services.AddSingleton<IDatecsCashRegisterSettings, DatecsCashRegisterSettings>();
            services.AddSingleton<ICashRegisterFactory, DatecsCashRegisterFactory>();
            services.AddSingleton<IChequeTaskProcessor, DatecsChequeTaskProcessor>();
            services.AddSingleton<IReceiptCopyPrintHelper, ReceiptCopyPrintHelper>();

            services.AddSingleton<IPluginContextWrapper, PluginContextWrapper>();
            services.AddSingleton<Devices.ICashRegister, DatecsCashRegisters.Service.DatecsCashRegister>();
            services.AddSingleton<IStorage, Storages.Storage>();

            services.AddHostedService<Subscription>();
        }

        public void Dispose()
        {
            try
            {
                // Stopped first, while the services are still alive, so hosted services can
                // unregister before the provider disposes them.
                Services.StopHost();
            }
            catch (Exception ex)
            {
                _log.DebugError(ex, nameof(Dispose));
            }

            try
            {
                Services.Dispose();
            }
            catch (Exception ex)
            {
                _log.DebugError(ex, nameof(Dispose));
            }
        }
    }
}
