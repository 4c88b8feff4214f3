using System.Linq;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project
{
    /// <summary>
    /// Валидация продаж.
    /// </summary>
    internal sealed class SalesValidator
    {
        private static readonly ILog _log = PluginContext.Log;

        /// <summary>
        /// Валидация суммы.
        /// </summary>
        /// <param name="sale">Продажи.</param>
        public static bool ValidateSaleSum(ChequeSale sale)
        {
            if (sale.Sum != null)
            {
                return true;
            }

            PluginHelpers.Debug(PluginContext.Log, "This product had emptied or null Sum. Skipped.");
            return false;
        }

        /// <summary>
        /// Валидация цены.
        /// </summary>
        /// <param name="sale">Продажи.</param>
        public static bool ValidateSalePrice(ChequeSale sale)
        {
            if (sale.Price != null)
            {
                return true;
            }

            PluginHelpers.Debug(PluginContext.Log, "This product had emptied or null Price. Skipped.");
            return false;
        }

        /// <summary>
        /// Валидация налога.
        /// </summary>
        /// <param name="sale">Продажи.</param>
        public static bool ValidateTax(ChequeSale sale)
        {
            if (!string.IsNullOrEmpty(sale.TaxId))
            {
                return true;
            }

            PluginHelpers.Debug(PluginContext.Log, "This product had emptied or null Tax. Skipped.");
            return false;
        }

        /// <summary>
        /// Валидация плательщика.
        /// </summary>
        /// <param name="customerDetailsInfo">Детали плательщика.</param>
        public static bool ValidateCustomer(OrganizationDetailsInfo customerDetailsInfo)
        {
            if (customerDetailsInfo == null)
            {
                return false;
            }

            if (customerDetailsInfo.AccountingReasonCode == null || customerDetailsInfo.Code == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Достаточно ли наличности в кассе для выдачи 
        /// для фискальной кассы нужны данные не только чека наличности 
        /// но и о сумме поступивших в кассу безналичных платежей
        /// </summary>
        /// <param name="chequeTask">Задача на чек</param>
        /// <returns>Результат проверки</returns>
        internal static bool IsEnoughCash(ChequeTask chequeTask)
        {
            _log.StartMethod();
            // получить сумму наличности в кассе
            var cashSum = DatecsCashRegister.GetCashSum();
            // и сумму выдачи - обязательства кассы перед плательщиком
            // для фискальной кассы гарантированный чек - для возврата требуется сумма и безналичных платежей
            var payoutSum = chequeTask.CashPayment + chequeTask.CardPayments.Sum(x => x.Sum);
            // если достаточно наличности в кассе
            // чтобы выдать сумму обязательства кассы перед плательщиком
            // то возвращается верный результат проверки
            var result = cashSum >= payoutSum;
            _log.FinishMethod("result is", result);
            return result;
        }

        /// <summary>
        /// Валидация продажи.
        /// </summary>
        /// <param name="sale">Продажи.</param>
        /// <param name="isPaymentTypeFastReplacement">Типы оплат.</param>
        public static bool ValidateSale(ChequeSale sale, bool isPaymentTypeFastReplacement)
        {
            if (!ValidateSaleSum(sale) || !ValidateSalePrice(sale) || (!ValidateTax(sale) & isPaymentTypeFastReplacement))
            {
                return false;
            }
            return true;
        }
    }
}
