/*
 * Entry point of the plugin. The constructor creates the DependencyInjection object, keeps it in a
 * list of disposables, and reports a successful start to the front as a notification and a log
 * entry. If any step throws, it shows an error message instead, logs the exception and asks the
 * plugin context to shut down. Dispose later releases each kept object in the order it was added.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Attributes;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project.Infrastructure;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin
{
    [PluginLicenseModuleId(21064801)]
    public class DatecsCashRegisterDriverPlugin: IFrontPlugin, IDisposable
    {
        private readonly List<IDisposable> _subscriptions = new List<IDisposable>();

        public DatecsCashRegisterDriverPlugin()
        {
            try
            {
                // Keeping the object in _subscriptions is what lets Dispose release it when the
                // plugin is unloaded.
                _subscriptions.Add(new DependencyInjection());
                PluginContext.Operations.AddNotificationMessage(
                    $"{Resource.PluginStartedSuccessfully} {GlobalConst.NamePlugin}",
                    $"{GlobalConst.NamePlugin}");

                PluginContext.Log.FinishMethod($"Plugin {GlobalConst.NamePlugin} started successfully");
            }
            catch (Exception e)
            {
                PluginContext.Operations.AddErrorMessage(
                    $"{Resource.PluginFailedToStart} {GlobalConst.NamePlugin}",
                    $"{GlobalConst.NamePlugin}");
                PluginContext.Log.DebugError("Plugin not started", e);
                PluginContext.Shutdown();
            }
        }

        public void Dispose()
        {
            if (_subscriptions != null)
            {
                foreach (var disposable in _subscriptions)
                {
                    disposable?.Dispose();
                }
            }
        }
    }
}
