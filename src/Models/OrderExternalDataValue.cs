namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Models
{
    /// <summary>
    /// Информация о фискальном номере чека и номере налогоплательщика
    /// </summary>
    internal class OrderExternalDataValue
    {

        public OrderExternalDataValue(string fiscalReceiptCount, string unp)
        {
            FiscalReceiptCount = fiscalReceiptCount;
            UNP = unp;
        }

        /// <summary>
        /// Фискальный номер чека
        /// </summary>
        public string FiscalReceiptCount { get; }

        /// <summary>
        /// номер налогоплательщика
        /// </summary>
        public string UNP { get; }
    }
}
