/*
 * Chooses the cash register driver the host uses: CreateDriver returns a new FiscalInvoicesDriver
 * when the application-scoped FiscalInvoices setting is true, and a FiscalCheckDriver otherwise;
 * the setting defaults to false.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Newtonsoft.Json;
using Brarovo.Front.Api.Attributes;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.UI;
using Brarovo.Front.Api.V9Preview6;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Properties;
using static Brarovo.Front.Api.V9Preview6.UI.DialogWindowResult;
using Convert = System.Convert;
using FileInfo = System.IO.FileInfo;
using Task = System.Threading.Tasks.Task;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin {
    [UsedImplicitly]
    public sealed class CashRegisterFactory : IExternalCashRegisterDriverFactory {
        private static readonly IPluginContext Context = PluginContext.Operations;

        public IExternalCashRegisterDriver CreateDriver(XElement settings) {
            // The settings XElement is not read, so only the configuration value decides, and each
            // call builds a fresh driver.
            return Settings.Default.FiscalInvoices ? (IExternalCashRegisterDriver) new FiscalInvoicesDriver() : new FiscalCheckDriver();
        }
    }
}
