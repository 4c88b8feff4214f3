/*
 * Asks the user to pick a storno type from the names of every StornoType value, then returns the
 * chosen value's character code as a one-character string.
 */
using System;
using System.Linq;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Enums;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project
{
  internal sealed class PluginStornoTypeHelpers
  {
    private static readonly ILog _log = PluginContext.Log;

    public static String GetStornoType(IViewManager viewManager)
    {
      _log.StartMethod(string.Empty, null, "GetStornoType");
      var list = Enum.GetValues (typeof (StornoType))
          .Cast<StornoType>()
          .Select(v => v.ToString())
          .ToList();
      int choiceIndex = viewManager.ShowChooserPopup(Resource.DatecsStronoReasonReturn, list, -1, ButtonWidth.Wide, null);
      _log.DebugInfo("choiceIndex is", choiceIndex, "GetStornoType");
      try
      {
        // The chosen name is parsed back to the enum and cast to char, with R as the fallback. If
        // choiceIndex falls outside the list, the indexer throws, and that exception is logged and
        // replaced by a general exception carrying the not-executed message.
        var stornoChar = Enum.TryParse (list[choiceIndex], true, out StornoType result) ? (char) result : (char) StornoType.R;
        return stornoChar.ToString();
      }
      catch (Exception ex)
      {
        _log.DebugError(ex, "GetStornoType");
        throw new Exception(Resource.CommandNotExecutedString ?? string.Empty);
      }
    }
  }
}
