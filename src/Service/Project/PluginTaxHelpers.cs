/*
 * Picks the tax group for one sale line: the sale's own TaxId, or the partial-payment default.
 */
using System;
using Brarovo.Front.Api.Data.Device.Tasks;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project
{
  internal static class PluginTaxHelpers
  {
    public static String GetTaxGroup(ChequeTask chequeTask, String partialPaymentDefault, ChequeSale sale)
    {
      // Null payment lists do not count as empty, because ?.Count == 0 is then false. The default
      // is used only when TaxId is empty or both lists exist and are empty.
      if (!String.IsNullOrEmpty(sale.TaxId) &&
          !(chequeTask != null && chequeTask.CardPayments?.Count == 0 && chequeTask.CashPayments?.Count == 0))
        return sale.TaxId;

      return partialPaymentDefault;
    }
  }
}
