// Stand-in for the front program that loads the plug-in, not the real one: it keeps what the
// plug-in registers, answers the plug-in's questions from what the host gave it, and writes
// messages to the console and messages and log lines to front.log in the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Terminal;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api
{
    public sealed class FrontHost : IOperationService, IIntegrationService, INotificationService, ILog, IHostTerminalSettings, IObservable<CultureChange>
    {
        private readonly List<IObserver<CultureChange>> _cultureObservers = new List<IObserver<CultureChange>>();

        public List<IChequeTaskProcessor> ChequeTaskProcessors { get; } = new List<IChequeTaskProcessor>();
        public List<ICashRegisterFactory> CashRegisterFactories { get; } = new List<ICashRegisterFactory>();
        public List<(string Caption, Action<(IViewManager ViewManager, IOrder Order, ICashRegisterInfo OriginalCashRegister)> Callback, byte[] Icon)> ClosedOrderButtons { get; } = new List<(string, Action<(IViewManager, IOrder, ICashRegisterInfo)>, byte[])>();
        public List<(string Caption, Action<(IViewManager ViewManager, IPastOrder Order)> Callback, byte[] Icon)> PastOrderButtons { get; } = new List<(string, Action<(IViewManager, IPastOrder)>, byte[])>();
        public List<string> Messages { get; } = new List<string>();
        public Dictionary<Guid, IOrder> Orders { get; } = new Dictionary<Guid, IOrder>();
        public Dictionary<Guid, ICashRegisterInfo> CashRegisters { get; } = new Dictionary<Guid, ICashRegisterInfo>();
        public CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;
        public CultureInfo UICulture { get; set; } = CultureInfo.InvariantCulture;
        public string DataDirectory { get; }

        public FrontHost()
        {
            DataDirectory = Environment.GetEnvironmentVariable("BRAROVO_DATA_DIR")
                ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            Directory.CreateDirectory(DataDirectory);
            PluginContext.Initialize(this, this, this, this);
        }

        public void ChangeCulture(CultureInfo culture, CultureInfo uiCulture) =>
            _cultureObservers.ToList().ForEach(o => o.OnNext(new CultureChange { New = culture, NewUi = uiCulture }));

        private static IDisposable Keep<T>(List<T> list, T item)
        {
            list.Add(item);
            return new Unregister(() => list.Remove(item));
        }

        private sealed class Unregister : IDisposable
        {
            private Action _action;
            public Unregister(Action action) { _action = action; }
            public void Dispose() { _action?.Invoke(); _action = null; }
        }

        private void Message(string kind, string message, string source)
        {
            var line = $"[{kind}] {source}: {message}";
            Messages.Add(line);
            Console.WriteLine("FRONT| " + line);
            Write("FRONT| " + line);
        }

        private void Write(string line)
        {
            File.AppendAllText(Path.Combine(DataDirectory, "front.log"), line + Environment.NewLine);
        }

        /// <summary>
        /// Here the duration is ignored and the text only goes to the console, front.log and
        /// Messages, whereas the front shows these messages to the operator; the same holds for the
        /// warning and error variants below.
        /// </summary>
        public void AddNotificationMessage(string message, string source, TimeSpan? duration = null) => Message("notification", message, source);
        public void AddWarningMessage(string message, string source, TimeSpan? duration = null) => Message("warning", message, source);
        public void AddErrorMessage(string message, string source, TimeSpan? duration = null) => Message("error", message, source);
        public IHostTerminalSettings GetHostTerminalSettings() => this;
        public ICashRegisterInfo TryGetCashRegisterInfoById(Guid id) => CashRegisters.TryGetValue(id, out var info) ? info : null;
        public IOrder TryGetOrderById(Guid id) => Orders.TryGetValue(id, out var order) ? order : null;
        public IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor processor) => Keep(ChequeTaskProcessors, processor);
        public IDisposable RegisterCashRegisterFactory(ICashRegisterFactory factory) => Keep(CashRegisterFactories, factory);
        public IDisposable AddButtonToClosedOrderScreen(string caption, Action<(IViewManager ViewManager, IOrder Order, ICashRegisterInfo OriginalCashRegister)> callback, byte[] icon) => Keep(ClosedOrderButtons, (caption, callback, icon));
        public IDisposable AddButtonToPastOrderScreen(string caption, Action<(IViewManager ViewManager, IPastOrder Order)> callback, byte[] icon) => Keep(PastOrderButtons, (caption, callback, icon));

        public string GetDataStorageDirectoryPath() => DataDirectory;

        public IObservable<CultureChange> CurrentCultureChanged => this;
        public IDisposable Subscribe(IObserver<CultureChange> observer) => Keep(_cultureObservers, observer);

        public void Debug(object message) => Write("LOG DEBUG| " + message);
        public void Info(string message) => Write("LOG INFO| " + message);
        public void InfoFormat(string format, params object[] args) => Write("LOG INFO| " + string.Format(format, args));
        public void Warn(string message) => Write("LOG WARN| " + message);
        public void Error(string message) => Write("LOG ERROR| " + message);
        public void Error(string message, Exception exception) => Write("LOG ERROR| " + message + " " + exception);
    }

    /// <summary>The front's dialogs, answered with what the host set for the run.</summary>
    public sealed class ScriptedViewManager : IViewManager
    {
        public int ChooserAnswer { get; set; }
        public Queue<decimal?> NumberAnswers { get; } = new Queue<decimal?>();
        public bool OkCancelAnswer { get; set; }

        /// <summary>
        /// Here the title, items, selected index and hint are ignored and the preset ChooserAnswer
        /// comes back at once, even if it lies outside the items list, whereas in the front the
        /// operator picks the entry.
        /// </summary>
        public int ShowChooserPopup(string title, IList<string> items, int selectedIndex, ButtonWidth buttonWidth, string hint) => ChooserAnswer;

        public InputDialogResult ShowInputDialog(string title, InputDialogTypes type, string initialValue, string hint, string buttonText)
        {
            // Here each call takes the next queued number whatever the dialog type, title or
            // initial value; an empty queue or a queued null gives null at once instead of waiting
            // for the operator to type a value.
            var number = NumberAnswers.Count > 0 ? NumberAnswers.Dequeue() : null;
            return number.HasValue ? new NumberInputDialogResult(number.Value) : null;
        }

        /// <summary>
        /// Here the preset OkCancelAnswer comes back without showing anything, while in the front
        /// the operator chooses OK or Cancel.
        /// </summary>
        public bool ShowOkCancelPopup(string title, string message) => OkCancelAnswer;
    }

    /// <summary>The front's per-operation data, kept across repeated attempts of one operation.</summary>
    public sealed class OperationDataContext : IOperationDataContext
    {
        private string _data;
        public string GetCustomData() => _data;
        public void SetCustomData(string data) => _data = data;
    }

    public sealed class CashRegisterInfo : ICashRegisterInfo
    {
        public Guid Id { get; set; }
        public bool PrintOrderNumber { get; set; }
        public bool FullCheque { get; set; }
    }
}

namespace Brarovo.Front.Api.Data.Orders
{
    // The front's orders as the host builds them for a run.
    public sealed class Order : IOrder
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public Guid? StornedOrderId { get; set; }
        public List<IOrderItem> Items { get; set; } = new List<IOrderItem>();
        IEnumerable<IOrderItem> IOrder.Items => Items;
    }

    public sealed class PastOrder : IPastOrder { public Guid Id { get; set; } }

    public sealed class Product : IProduct, IMeasuringUnit, ITaxCategory, IProductSize
    {
        public string Name { get; set; }
        public string FullName { get; set; }
        public string UnitName { get; set; } = "pcs";
        public decimal? VatPercent { get; set; }
        public IMeasuringUnit MeasuringUnit => this;
        public ITaxCategory TaxCategory => this;
        string IMeasuringUnit.Name => UnitName;
    }

    public sealed class OrderModifierItem : IOrderModifierItem
    {
        public IProduct Product { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
        public decimal ResultSum { get; set; }
    }

    public sealed class OrderProductItem : IOrderProductItem
    {
        public IProduct Product { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
        public decimal ResultSum { get; set; }
        public decimal? TaxPercent { get; set; }
        public List<IOrderModifierItem> AssignedModifiers { get; set; } = new List<IOrderModifierItem>();
        IEnumerable<IOrderModifierItem> IOrderProductItem.AssignedModifiers => AssignedModifiers;
    }

    public sealed class OrderCompoundItemComponent : IOrderCompoundItemComponent
    {
        public IProduct Product { get; set; }
        public decimal Price { get; set; }
        public decimal ResultSum { get; set; }
        public decimal? TaxPercent { get; set; }
    }

    public sealed class OrderCompoundItem : IOrderCompoundItem
    {
        public decimal Amount { get; set; }
        public IProductSize Size { get; set; }
        public IOrderCompoundItemComponent PrimaryComponent { get; set; }
        public IOrderCompoundItemComponent SecondaryComponent { get; set; }
        public List<IOrderModifierItem> AssignedModifiers { get; set; } = new List<IOrderModifierItem>();
        IEnumerable<IOrderModifierItem> IOrderCompoundItem.AssignedModifiers => AssignedModifiers;
    }
}
