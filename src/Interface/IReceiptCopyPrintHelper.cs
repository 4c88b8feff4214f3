/*
 * Declares printing of receipt copies for a closed order fiscalised on a given cash register and
 * for a past order, plus an icon held as raw bytes.
 */
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface
{
    /// <summary>
    /// Печать копий фискальных документов заказа
    /// </summary>
    internal interface IReceiptCopyPrintHelper
    {
        byte[] PrintReceiptCopyIcon { get; }

        void PrintClosedOrderReceiptCopy(IViewManager viewManager, IOrder order, ICashRegisterInfo originalCashRegister);

        void PrintPastOrderReceiptCopy(IViewManager viewManager, IPastOrder order);
    }
}
