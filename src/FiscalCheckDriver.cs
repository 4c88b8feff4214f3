/*
 * Cash register driver the factory returns when FiscalInvoices is false; it keeps the plugin
 * operations context in a static field.
 */
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.UI;
using Brarovo.Front.Api.V9Preview6;
using Brarovo.Front.Api.V9Preview6.UI;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin {
    public class FiscalCheckDriver : IExternalCashRegisterDriver
    {
        private static readonly IPluginContext Context = PluginContext.Operations;
    }
}
