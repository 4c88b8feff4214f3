/*
 * Declares the printed-order store: insert or replace an order entity, add a payment entity, swap
 * an order id for a past order id, and look orders up.
 */
using System;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Storages;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface
{
    /// <summary>
    /// Хранилище напечатанных заказов
    /// </summary>
    internal interface IStorage
    {
        void InsertOrReplace(OrderEntity orderState);

        void InsertPaymentEntity(PaymentEntity paymentEntity);

        void UpdateGuid(Guid orderId, Guid pastOrderId);

        OrderEntity TryGetOrderEntityByOrderId(Guid? orderId);
    }
}
