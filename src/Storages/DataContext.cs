using System;
using System.Data.Linq;
using System.Data.SqlServerCe;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Orders;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Storages
{
    /// <summary>
    /// Контекст для работы с локальной БД
    /// </summary>
    internal class DataContext : System.Data.Linq.DataContext
    {
        /// <summary>
        /// This is the fallback for GetLastOrDefaultInvoiceNumber. With invoice rows numbered 3 and
        /// 7 it returns 7, and with no invoice rows it returns 1.
        /// </summary>
        private int FIRST_INVOICE = 1;

        /// <summary>
        /// Конструктор класса DataContext
        /// </summary>
        /// <param name="fileOrServerOrConnection">Строка подключения к БД</param>
        public DataContext(SqlCeConnection fileOrServerOrConnection) : base(fileOrServerOrConnection)
        {
        }
        private static ILog Log => PluginContext.Log;


        /// <summary>
        /// Предоставляет доступ к таблице Orders в базе данных.
        /// </summary>
        private Table<OrderEntity> Orders => GetTable<OrderEntity>();

        /// <summary>
        /// Доступ к таблице, хранящей состояние платежей.
        /// </summary>
        /// <value>
        /// Таблица для доступа к данным о платежах.
        /// </value>
        private Table<PaymentEntity> PaymentEntities => GetTable<PaymentEntity>();

        /// <summary>
        /// Выполняет операцию с базой данных и обрабатывает исключения.
        /// </summary>
        /// <param name="action">Действие, которое будет выполнено.</param>
        private static void ExecuteDatabaseOperation(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                // The error is logged here and rethrown with "throw;", so callers still get the
                // original exception and its stack trace.
                Log.Error("Database operation failed.", ex);
                throw;
            }
        }

        /// <summary>
        /// Выполняет операцию с базой данных и обрабатывает исключения.
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого значения.</typeparam>
        /// <param name="func">Функция, возвращающая результат.</param>
        /// <returns>Результат выполнения операции.</returns>
        private static T ExecuteDatabaseOperation<T>(Func<T> func)
        {
            try
            {
                return func();
            }
            catch (Exception ex)
            {
                Log.Error("Database operation failed.", ex);
                throw;
            }
        }


        /// <summary>
        /// Осуществляет вставку или замену объекта OrderEntity в базе данных.
        /// </summary>
        /// <param name="order">Объект OrderEntity для вставки или замены.</param>
        public void InsertOrReplace(OrderEntity order)
        {
            ExecuteDatabaseOperation(() =>
            {
                // Only the row stored under the same OrderId is replaced; the row of an order that
                // this one refunds or stornos stays.
                var orderState = TryGetOrderStateByStornedOrderId(order.OrderId);

                if (orderState == null)
                {
                    Orders.InsertOnSubmit(order);
                }
                else
                {
                    // The whole row is replaced by a delete and an insert in one SubmitChanges,
                    // because OrderId is the primary key and LINQ to SQL cannot change a key
                    // member in place.
                    Orders.DeleteOnSubmit(orderState);
                    Orders.InsertOnSubmit(order);
                }

                SubmitChanges();
            });
        }

        /// <summary>
        /// Возвращает номер последней выставленной счёт-фактуры или значение по умолчанию.
        /// </summary>
        /// <returns>Номер последней выставленной счёт-фактуры или номер первой счёт-фактуры.</returns>
        public int GetLastOrDefaultInvoiceNumber() =>
            ExecuteDatabaseOperation(() => Orders
                .Where(o=> o.IsInvoice==true)
                .Max(o => (int?) o.InvoiceNumber) ?? FIRST_INVOICE);


        /// <summary>
        /// Обновляет идентификатор записи в базе данных на основе указанных идентификаторов заказа и прошлого заказа.
        /// </summary>
        /// <param name="orderId">Новый идентификатор заказа.</param>
        /// <param name="pastOrderId">Идентификатор прошлого заказа.</param>
        internal void UpdateGuid(Guid orderId, Guid pastOrderId)
        {
            ExecuteDatabaseOperation(() =>
            {
                // pastOrderId is resolved the same way as in TryGetOrderEntity. Only the secondary Id
                // column is overwritten, and the OrderId key stays as it was.
                var orderState = TryGetOrderEntity(pastOrderId);
                if (orderState != null)
                {
                    orderState.Id = orderId;

                }

                // If no row matched, there are no pending changes and nothing is written.
                SubmitChanges();
            });

    }


        /// <summary>
        /// Возвращает состояние заказа, помеченного как отмененный, на основе его идентификатора или null, если заказ не найден.
        /// </summary>
        /// <param name="stornedOrderId">Идентификатор отмененного заказа.</param>
        /// <returns>Объект OrderEntity с информацией о состоянии заказа в базе данных.</returns>
        internal OrderEntity TryGetOrderStateByStornedOrderId(Guid? stornedOrderId) => ExecuteDatabaseOperation(()
            => Orders.FirstOrDefault(item => item.OrderId == stornedOrderId));

        /// <summary>
        /// Возвращает состояние заказа на основе его идентификатора или null, если заказ не найден.
        /// </summary>
        /// <param name="orderId">Идентификатор заказа.</param>
        /// <returns>Объект OrderEntity с информацией о состоянии заказа в базе данных.</returns>
        internal OrderEntity TryGetOrderEntity(Guid? orderId) => ExecuteDatabaseOperation(() =>
                                  {
                                      // Either column may match, so callers can pass the primary
                                      // OrderId or the linked Id.
                                      var order = Orders.FirstOrDefault(item => item.OrderId == orderId 
                                                                                || item.Id == orderId);
                                      if (order == null)
                                      {
                                          // This fallback asks the front API for the order and
                                          // looks for the stored row of the order named by its
                                          // StornedOrderId. Reaching this branch requires orderId
                                          // to be non-null.
                                          var frontOrder = PluginContext.Operations.TryGetOrderById(orderId.Value);
                                          order = Orders.FirstOrDefault(item => item.Id == frontOrder.StornedOrderId 
                                                                            || item.OrderId == frontOrder.StornedOrderId);
                                      }

                                      return order;
                                  });

        /// <summary>
        /// Возвращает список объектов типа `PaymentEntity` из записи в базе данных по указанному идентификатору сущности заказа.
        /// </summary>
        /// <param name="orderId">Идентификатор сущности заказа.</param>
        /// <returns>Список объектов `PaymentEntity`, соответствующих указанному идентификатору заказа.</returns>
        internal List<PaymentEntity> GetPaymentEntityByOrderId(Guid orderId) => ExecuteDatabaseOperation(() => PaymentEntities
                .Where(x => x.OrderId == orderId)
                .ToList());

        /// <summary>
        /// Осуществляет вставку записи о платеже в базу данных плагина.
        /// </summary>
        /// <param name="paymentEntity">Данные о платеже, подлежащие вставке в базу данных.</param>
        internal void AddPaymentEntity(PaymentEntity paymentEntity)
            => ExecuteDatabaseOperation(() =>
            {
                // A PaymentId that is already stored is skipped without error, so repeated calls
                // for one payment leave a single row.
                if (GetPaymentEntity(paymentEntity.PaymentId) == null)
                {
                    PaymentEntities.InsertOnSubmit(paymentEntity);
                    SubmitChanges();
                }
            });

        /// <summary>
        /// Возвращает данные о платеже из базы данных плагина.
        /// </summary>
        /// <param name="paymentId">Идентификатор платежа в базе данных, который нужно получить.</param>
        /// <returns>Данные о платеже, если таковые имеются, в противном случае `null`.</returns>
        internal PaymentEntity GetPaymentEntity(Guid paymentId)
            => ExecuteDatabaseOperation(() => PaymentEntities.Where(x=> x.PaymentId == paymentId).FirstOrDefault());
    }
}
