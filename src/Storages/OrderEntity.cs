/*
 * Maps one row of the Orders table for LINQ to SQL, keyed by OrderId. The data context derives the
 * last invoice number as the highest InvoiceNumber among rows with IsInvoice set, or 1 when there
 * are none.
 */
using System;

using System.Data.Linq.Mapping;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Storages
{
    [Table(Name = "Orders")]
    public sealed class OrderEntity
    {
        /// <summary>
        /// InsertOrReplace in the data context deletes and reinserts the row with this same key.
        /// </summary>
        [Column(IsPrimaryKey = true, CanBeNull = false)]
        public Guid OrderId { get; set; }

        /// <summary>
        /// Lookups match this value as well as OrderId, and UpdateGuid overwrites it without
        /// touching the key.
        /// </summary>
        [Column(CanBeNull = true)]
        public Guid Id { get; set; }

        [Column(CanBeNull = false)]
        public string FiscalReceiptCount { get; set; }

        [Column(CanBeNull = false)]
        public string UNP { get; set; }

        [Column(CanBeNull = false)]
        public int OrderNumber { get; set; }

        [Column(CanBeNull = false)]
        public string DateTime { get; set; }

        [Column(CanBeNull = false)]
        public bool IsInvoice { get; set; }

        [Column(CanBeNull = true)]
        public int InvoiceNumber { get; set; }

        [Column(CanBeNull = true)]
        public string AddressInvoice { get; set; }

        [Column(CanBeNull = true)]
        public string CustomerDetailsInfoCodeInvoice { get; set; }

        [Column(CanBeNull = true)]
        public string CustomerAccountingReasonCodeInvoice { get; set; }

        [Column(CanBeNull = true)]
        public string CustomerNameInvoice { get; set; }

    }
}
