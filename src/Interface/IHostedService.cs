namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface
{
    /// <summary>
    /// Сервис, запускаемый и останавливаемый вместе с хостом
    /// </summary>
    internal interface IHostedService
    {
        void Start();

        void Stop();
    }
}
