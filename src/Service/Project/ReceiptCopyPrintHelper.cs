/*
 * Prints copies of an order's fiscal document. Both entry points look up the stored order entity
 * and parse its FiscalReceiptCount as the document number, warning the user when that fails. A
 * closed order's copy is printed directly, but only when the order was fiscalised on this
 * register. A past order's number is offered in the print window instead.
 */
using System.Collections.Generic;
using System.IO;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project
{
    internal sealed class ReceiptCopyPrintHelper : IReceiptCopyPrintHelper
    {
        private readonly IStorage _storage;
        private readonly IDatecsCashRegisterSettings _settings;
        private readonly IPluginContextWrapper _pluginContext;

        public ReceiptCopyPrintHelper(IStorage storage, IDatecsCashRegisterSettings settings, IPluginContextWrapper pluginContext)
        {
            _storage = storage;
            _settings = settings;
            _pluginContext = pluginContext;

            using (var stream = GetType().Assembly.GetManifestResourceStream("Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources.PrintReceiptCopyIcon.png"))
            using (var memory = new MemoryStream())
            {
                // A missing resource gives a null stream, so the icon is left as an empty array
                // instead of failing construction.
                stream?.CopyTo(memory);
                PrintReceiptCopyIcon = memory.ToArray();
            }
        }

        public byte[] PrintReceiptCopyIcon { get; }

        public void PrintClosedOrderReceiptCopy(IViewManager viewManager, IOrder order, ICashRegisterInfo originalCashRegister)
        {
            // A null register also differs from the device id, so it gets the same warning and
            // nothing is printed.
            if (originalCashRegister?.Id != _settings.DeviceId)
            {
                _pluginContext.Operations.AddWarningMessage(Resource.DocumentCopyCannotBePrintedHere, GlobalConst.NamePlugin);
                return;
            }

            if (TryGetDocumentNumber(order.Id, out var documentNumber))
            {
                DatecsCashRegister.PrintCopyOfDocument(documentNumber);
            }
        }

        public void PrintPastOrderReceiptCopy(IViewManager viewManager, IPastOrder order)
        {
            if (TryGetDocumentNumber(order.Id, out var documentNumber))
            {
                PluginStartWindowHelpers.StartWindowPrintOrderDocuments(new List<int> { documentNumber });
            }
        }

        private bool TryGetDocumentNumber(System.Guid orderId, out int documentNumber)
        {
            documentNumber = 0;
            var orderEntity = _storage.TryGetOrderEntityByOrderId(orderId);
            // Stored count text such as "1234" parses to 1234; a missing entity or non-numeric
            // text leaves 0, shows the warning and returns false.
            if (orderEntity != null && int.TryParse(orderEntity.FiscalReceiptCount, out documentNumber))
            {
                return true;
            }

            _pluginContext.Operations.AddWarningMessage(Resource.NoDocumentsFoundToPrint, GlobalConst.NamePlugin);
            return false;
        }
    }
}
