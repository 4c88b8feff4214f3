namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project
{
    internal static class GlobalConst
    {
        /// <summary>
        /// Имя плагина (код фабрики и имя устройства)
        /// </summary>
        internal const string NamePlugin = "DatecsCashRegister";
    }
}
