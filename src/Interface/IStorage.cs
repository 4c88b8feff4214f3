using System;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Storages;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface
{
    /// <summary>
    /// Хранилище напечатанных заказов
    /// </summary>
    internal interface IStorage
    {
        void InsertOrDelete(OrderEntity orderState);

        void InsertPaymentEntity(PaymentEntity paymentEntity);

        void UpdateGuid(Guid orderId, Guid PastOrderId);

        OrderEntity TryGetOrderEntityByOrderId(Guid? orderId);
    }
}
