/*
 * Connects the plugin's services to the host while it runs. Start pushes five registrations onto a
 * stack: the cheque task processor, the cash register factory, a handler for culture changes, and
 * a print-copy button on both the closed-order and past-order screens. Stop pops and disposes them
 * in reverse order until the stack is empty, so a later Start registers everything anew. The
 * culture handler sets both the process-wide default cultures and the current thread's cultures.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;
using Brarovo.Front.Api.Devices;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project.Infrastructure
{
    internal class Subscription : IHostedService
    {
        private readonly IChequeTaskProcessor _chequeTaskProcessor;
        private readonly ICashRegisterFactory _cashRegisterFactory;
        private readonly IPluginContextWrapper _pluginContext;
        private readonly IReceiptCopyPrintHelper _receiptCopyPrintHelper;

        /// <summary>
        /// Holds each registration's disposable handle; a stack makes Unsubscribe release them last
        /// in, first out.
        /// </summary>
        private readonly Stack<IDisposable> _subscriptions;

        public Subscription(
            IPluginContextWrapper pluginContextWrapper,
            ICashRegisterFactory cashRegisterFactory,
            IChequeTaskProcessor chequeTaskProcessor,
            IReceiptCopyPrintHelper receiptCopyPrintHelper
        )
        {
            _chequeTaskProcessor = chequeTaskProcessor;
            _cashRegisterFactory = cashRegisterFactory;
            _pluginContext = pluginContextWrapper;
            _receiptCopyPrintHelper = receiptCopyPrintHelper;

            _subscriptions = new Stack<IDisposable>();
        }

        public void Start() => Subscribe();

        public void Stop() => Unsubscribe();

        private void Subscribe()
        {
            _subscriptions.Push(_pluginContext.Operations.RegisterChequeTaskProcessor(_chequeTaskProcessor));
            _subscriptions.Push(_pluginContext.Operations.RegisterCashRegisterFactory(_cashRegisterFactory));

            // Host culture changes are applied immediately, passing both the new culture and the
            // new UI culture.
            _subscriptions.Push(_pluginContext.NotificationService.CurrentCultureChanged.Subscribe(change => InitLocalization(change.New, change.NewUi)));

            // Closed orders also pass their original cash register to the copy helper; past orders
            // pass only the view manager and the order.
            _subscriptions.Push(_pluginContext.Operations.AddButtonToClosedOrderScreen(Resource.PrintCopyButtonName, x => _receiptCopyPrintHelper.PrintClosedOrderReceiptCopy(x.ViewManager, x.Order, x.OriginalCashRegister), _receiptCopyPrintHelper.PrintReceiptCopyIcon));
            _subscriptions.Push(_pluginContext.Operations.AddButtonToPastOrderScreen(Resource.PrintCopyButtonName, x => _receiptCopyPrintHelper.PrintPastOrderReceiptCopy(x.ViewManager, x.Order), _receiptCopyPrintHelper.PrintReceiptCopyIcon));
        }

        /// <summary>
        /// Инициализировать локализацию.
        /// </summary>
        private static void InitLocalization(CultureInfo culture = null, CultureInfo uiCulture = null)
        {
            // Falls back to the host terminal's cultures only when both arguments are null, as in
            // a call with no arguments.
            if (culture == null && uiCulture == null)
            {
                var terminalSetting = PluginContext.Operations.GetHostTerminalSettings();

                culture = terminalSetting.Culture;
                uiCulture = terminalSetting.UICulture;
            }

            // The defaults affect threads that have not set their own culture, while the two lines
            // after update the thread handling this call.
            CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = uiCulture;
            Thread.CurrentThread.CurrentCulture = culture;
        }

        private void Unsubscribe()
        {
            // Pops until the stack is empty, so each handle is disposed once and the stack is
            // ready for another Start.
            while (_subscriptions.Count > 0)
            {
                _subscriptions.Pop().Dispose();
            }
        }
    }
}
