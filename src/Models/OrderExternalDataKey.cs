using System;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Models
{
    /// <summary>
    /// Информация об ИД/сумме заказа
    /// </summary>
    internal class OrderExternalDataKey
    {

        public OrderExternalDataKey(decimal resultSum, Guid orderId)
        {
            ResultSum = resultSum;
            OrderId = orderId;
        }

        /// <summary>
        /// Итоговая сумма заказа
        /// </summary>
        public decimal ResultSum { get; }

        /// <summary>
        /// Ид заказа
        /// </summary>
        public Guid OrderId { get; }
    }
}
