// Stand-in for the front program's plug-in API (Brarovo.Front.Api), not the real one:
// only the types and members that the plug-in calls. The host (here the example program or a test)
// sets it up through PluginContext.Initialize.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Terminal;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api
{
    public interface IFrontPlugin { }

    public interface ILog
    {
        void Debug(object message);
        void Info(string message);
        void InfoFormat(string format, params object[] args);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    public interface IPluginContext { }

    public interface IOperationService : IPluginContext
    {
        void AddNotificationMessage(string message, string source, TimeSpan? duration = null);
        void AddWarningMessage(string message, string source, TimeSpan? duration = null);
        void AddErrorMessage(string message, string source, TimeSpan? duration = null);
        IHostTerminalSettings GetHostTerminalSettings();
        ICashRegisterInfo TryGetCashRegisterInfoById(Guid id);
        IOrder TryGetOrderById(Guid id);
        IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor processor);
        IDisposable RegisterCashRegisterFactory(ICashRegisterFactory factory);
        IDisposable AddButtonToClosedOrderScreen(string caption, Action<(IViewManager ViewManager, IOrder Order, ICashRegisterInfo OriginalCashRegister)> callback, byte[] icon);
        IDisposable AddButtonToPastOrderScreen(string caption, Action<(IViewManager ViewManager, IPastOrder Order)> callback, byte[] icon);
    }

    public interface IOperationDataContext
    {
        string GetCustomData();
        void SetCustomData(string data);
    }

    public sealed class CultureChange
    {
        public CultureInfo New { get; set; }
        public CultureInfo NewUi { get; set; }
    }

    public interface INotificationService
    {
        IObservable<CultureChange> CurrentCultureChanged { get; }
    }

    public interface IIntegrationService
    {
        string GetDataStorageDirectoryPath();
    }

    public static class PluginContext
    {
        public static IOperationService Operations { get; private set; }
        public static ILog Log { get; private set; }
        public static IIntegrationService Integration { get; private set; }
        public static INotificationService NotificationService { get; private set; }
        public static bool IsShutDown { get; private set; }

        public static void Initialize(IOperationService operations, ILog log, IIntegrationService integration, INotificationService notificationService)
        {
            Operations = operations;
            Log = log;
            Integration = integration;
            NotificationService = notificationService;
            IsShutDown = false;
        }

        public static void Shutdown()
        {
            IsShutDown = true;
            Log?.Info("Front: plug-in shut down");
        }
    }
}

namespace Brarovo.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) { ModuleId = moduleId; }
        public int ModuleId { get; }
    }
}

namespace Brarovo.Front.Api.Attributes.JetBrains
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute { }
}

namespace Brarovo.Front.Api.Exceptions
{
    public class DeviceException : Exception
    {
        public DeviceException(string message) : base(message) { }
    }

    public class DeviceNotStartedException : DeviceException
    {
        public DeviceNotStartedException(string message) : base(message) { }
    }

    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message, bool canRetry = true) : base(message) { CanRetry = canRetry; }
        public bool CanRetry { get; }
    }
}

namespace Brarovo.Front.Api.UI
{
    public enum ButtonWidth { Normal, Wide }

    public enum InputDialogTypes { Number, String }

    public class InputDialogResult { }

    public sealed class NumberInputDialogResult : InputDialogResult
    {
        public NumberInputDialogResult(decimal number) { Number = number; }
        public decimal Number { get; }
    }

    public interface IViewManager
    {
        int ShowChooserPopup(string title, IList<string> items, int selectedIndex, ButtonWidth buttonWidth, string hint);
        InputDialogResult ShowInputDialog(string title, InputDialogTypes type, string initialValue, string hint, string buttonText);
        bool ShowOkCancelPopup(string title, string message);
    }
}

namespace Brarovo.Front.Api.V9Preview6
{
    public interface IExternalCashRegisterDriver { }

    public interface IExternalCashRegisterDriverFactory
    {
        IExternalCashRegisterDriver CreateDriver(XElement settings);
    }
}

namespace Brarovo.Front.Api.V9Preview6.UI
{
    public enum DialogWindowResult { Ok, Cancel }
}
