/*
 * Base for receipt executors: a shared plugin log and a zero success code.
 */
namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands
{
    internal class BaseExecuteReceipt
    {
        protected static readonly ILog _log = PluginContext.Log;

        protected const int SUCCESS_RESULT = 0;
    }
}
