/*
 * Builds printable text lines for the cheque footer: prepayment lines come first, then one line
 * per child element of the TextAfterCheque markup. Also turns any XElement's children into trimmed
 * lines and logs them as indented JSON.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Brarovo.Front.Api.Data.Device.Tasks;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project
{
  internal static class PrintHelpers
  {
    internal static IEnumerable<string> GetFooterWithPrepayments(ChequeTask chequeTask)
    {
      // GetFooter returns null when there is no TextAfterCheque or no markup. That null becomes an
      // empty sequence so Concat does not throw.
      return GetPrepaymentsStrings(chequeTask).Concat(GetFooter(chequeTask) ?? Enumerable.Empty<string>());
    }

    private static IEnumerable<string> GetPrepaymentsStrings(ChequeTask chequeTask)
    {
      if (!PluginPaymentHelps.IsTherePrepayment(chequeTask))
      {
        return Enumerable.Empty<string>();
      }

      return PluginPaymentHelps.GetPaymentsStr(chequeTask);
    }

    internal static IEnumerable<string> GetFooter(ChequeTask chequeTask)
    {
      PluginContext.Log.Info($"GetFooter: chequeTask.TextAfterCheque?.Markup is {chequeTask.TextAfterCheque?.Markup}");
      // Evaluated lazily. Each Value includes the text of nested descendants and is not trimmed,
      // unlike ParseTextLines.
      return chequeTask.TextAfterCheque?.Markup?.Elements()?.Select(x => x.Value);
    }
    
    internal static List <string> GetTextLines(XElement xElement)
    {
      return ParseTextLines(xElement);
    
    }
    
    private static List<string> ParseTextLines(XElement xElement)
    {
      var res = new List<string>();
      foreach (var str in xElement.Elements())
      {
        // Reads direct children only. For example, an element with children "  A " and "B" gives
        // the list ["A", "B"].
        res.Add(str.Value.Trim());
      }
    
      PluginContext.Log.Info(JsonConvert.SerializeObject(res, Formatting.Indented));
    
      return res; 
    }
  }
}
