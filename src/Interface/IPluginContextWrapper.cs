namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface
{
    /// <summary>
    /// Доступ к сервисам фронта
    /// </summary>
    internal interface IPluginContextWrapper
    {
        IOperationService Operations { get; }

        INotificationService NotificationService { get; }

        ILog Log { get; }
    }
}
