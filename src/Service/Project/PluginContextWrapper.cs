/*
 * Implements the context interface by passing each property straight through to the static
 * PluginContext, so code can depend on the interface instead of the static class.
 */
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project
{
    internal sealed class PluginContextWrapper : IPluginContextWrapper
    {
        public IOperationService Operations => PluginContext.Operations;

        public INotificationService NotificationService => PluginContext.NotificationService;

        public ILog Log => PluginContext.Log;
    }
}
