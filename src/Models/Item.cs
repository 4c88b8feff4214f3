/*
 * Builds receipt items: Item extends Modifier with a list of modifiers and is created from an
 * order product, service or compound component, or from raw values. The name uses the product's
 * FullName unless it is empty, in which case Name is used. The Modifier base rounds price and sum
 * to two decimals and maps the tax percent to a VAT letter. Assigned order modifiers are converted
 * one to one into Modifier objects.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Brarovo.Front.Api.Data.Orders;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Models
{
    /// <summary>
    /// Item считка
    /// </summary>
    /// 
    [DebuggerDisplay("NameProduct {" + nameof(NameProduct) + "}: " +
        "Amount {" + nameof(Amount) + "}: " +
        "measuringUnitName {" + nameof(MeasuringUnitName) + "} : " +
        "price {" + nameof(Price) + "} : " +
        "taxPercentage {TaxPercentage}")]
    internal class Item : Modifier
    {
        /// <summary>
        /// Service positions are always given this quantity; the order item's own amount is not
        /// read.
        /// </summary>
        private const int DEFAULT_AMOUNT = 1;

        public List<Modifier> Modifiers { get; private set; }

        /// <summary>
        /// Создает экземпляр Item по данным позиции продукта из заказа
        /// </summary>
        /// <param name="productItem">позиция продукта из заказа</param>
        public Item(IOrderProductItem productItem) :
            base(string.IsNullOrEmpty(productItem.Product.FullName) ? productItem.Product.Name : productItem.Product.FullName,
            productItem.Amount,
            productItem.Product.MeasuringUnit.Name,
            productItem.Price,
            productItem.ResultSum,
            productItem.TaxPercent
            )
        {
            // ToList builds the modifiers once, so later enumeration reuses the same Modifier
            // instances instead of rerunning the iterator.
            Modifiers = productItem.AssignedModifiers.SelectMany(CreateProductModifierItems).ToList();
        }

        /// <summary>
        /// Создает экземпляр Item по данным позиции сервиса из заказа
        /// </summary> 
        /// <param name="serviceItem">позиция сервиса из заказа</param>
        public Item(IOrderServiceItem serviceItem) :
            base(serviceItem.Service.Name,
                DEFAULT_AMOUNT,
                serviceItem.Service.MeasuringUnit.Name,
                serviceItem.Price,
                serviceItem.ResultSum,
                serviceItem.TaxPercent
                )
        {
            // Services get an empty, non-null modifier list.
            Modifiers = new List<Modifier>(0);
        }

        /// <summary>
        /// Создает экземпляр Item по данным позиции Составного модификатора из заказа
        /// </summary> 
        /// <param name="compoundItem">позиция составного модификатора из заказа</param>
        public Item(IOrderCompoundItemComponent compoundItem, string sizeName, decimal amount,
            IEnumerable<IOrderModifierItem> modifiers) :
            base((string.IsNullOrEmpty(compoundItem.Product.FullName) ? compoundItem.Product.Name : compoundItem.Product.FullName) + " " + sizeName,
            amount,
            compoundItem.Product.MeasuringUnit.Name,
            compoundItem.Price,
            compoundItem.ResultSum,
            compoundItem.TaxPercent
            )
        {
            // The name is built with the size appended after a space, so "Pizza" and "Large" give
            // "Pizza Large", and a null size leaves a trailing space. The amount comes from the
            // caller rather than from the component.
            Modifiers = modifiers.SelectMany(CreateProductModifierItems).ToList();
        }

        /// <summary>
        /// Builds an item from already computed values; the base constructor turns the tax
        /// percentage into a VAT letter.
        /// </summary>
        public Item(IEnumerable<IOrderModifierItem> modifiers,
            string nameProduct,
            decimal amount,
            string measuringUnitName,
            decimal price,
            decimal resultSum,
            decimal? taxPercentage):
            base(nameProduct, amount, measuringUnitName, price, resultSum, taxPercentage)
        {
            Modifiers = modifiers.SelectMany(CreateProductModifierItems).ToList();
        }

        /// <summary>
        /// Yields exactly one Modifier per order modifier. Each one takes its tax rate from the
        /// product's tax category rather than from a per-item tax percent.
        /// </summary>
        static IEnumerable<Modifier> CreateProductModifierItems(IOrderModifierItem modifierItem)
        {
            yield return new Modifier(modifierItem);
        }
    }
}
