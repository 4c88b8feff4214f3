using System;
using System.Data.Linq.Mapping;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Storages
{
    /// <summary>
    /// Представляет сущность платежа, хранящегося в базе данных.
    /// </summary>
    [Table(Name = "PaymentEntity")]
    public sealed class PaymentEntity
    {
        /// <summary>
        /// Идентификатор платежа.
        /// </summary>
        [Column(IsPrimaryKey = true, CanBeNull = false)]
        public Guid PaymentId { get; set; }

        /// <summary>
        /// Идентификатор заказа, к которому относится платеж.
        /// </summary>
        [Column(CanBeNull = true)]
        public Guid OrderId { get; set; }
    }
}
