/*
 * Cash register driver the factory returns when the FiscalInvoices setting is true; its static
 * Context field holds PluginContext.Operations and is shared by all instances.
 */
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.UI;
using Brarovo.Front.Api.V9Preview6;
using System;
using System.Threading.Tasks;
using static Brarovo.Front.Api.V9Preview6.UI.DialogWindowResult;
using Convert = System.Convert;
using Task = System.Threading.Tasks.Task;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin
{
    public class FiscalInvoicesDriver : IExternalCashRegisterDriver
    {
        private static readonly IPluginContext Context = PluginContext.Operations;
    }
}
