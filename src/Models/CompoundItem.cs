using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Brarovo.Front.Api.Data.Orders;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Models
{
    [DebuggerDisplay("Item {" + nameof(SecondaryComponent) + "}: " +
        "Amount {" + nameof(Amount) + "}: " +
        "measuringUnitName {" + nameof(MeasuringUnitName) + "} : " +
        "price {" + nameof(Price) + "} : " +
        "taxPercentage {TaxPercentage}")]
    internal sealed class CompoundItem : Item
    {
        /// <summary>
        /// Получить информации об втором блюде.
        /// </summary>
        readonly Item SecondaryComponent;

        /// <summary>
        /// Получить информацию о том, чтобы убедиться в составном товаре
        /// имеет вторичный компонент.
        /// </summary>
        bool IsHalf => SecondaryComponent != null;

        /// <summary>
        /// Создает экземпляр по данным составной позиции заказа: основной и (для половинок) второй компонент.
        /// </summary>
        /// <param name="compoundItem">Заказанный составной элемент.</param>
        public CompoundItem(IOrderCompoundItem compoundItem) :
            base(compoundItem.PrimaryComponent, compoundItem.Size?.Name, compoundItem.Amount, compoundItem.AssignedModifiers)
        {
            Amount = CalculateAmount(compoundItem);
            if (compoundItem.SecondaryComponent != null)
            {
                SecondaryComponent = new Item(compoundItem.SecondaryComponent, compoundItem.Size?.Name, Amount, Enumerable.Empty<IOrderModifierItem>());
            }
        }

        /// <summary>
        /// Создать элемент компонента для печати чеков.
        /// </summary>
        /// <returns>Состав</returns>
        public IEnumerable<Item> CreateComponentItem()
        {
            yield return this;
            if (IsHalf)
            {
                yield return SecondaryComponent;
            }
        }

        /// <summary>
        /// Рассчитать сумму составного продукта.
        /// </summary>
        /// <param name="compoundItem">Заказанный составной элемент.</param>
        /// <returns>Сумма элемента</returns>
        private decimal CalculateAmount(IOrderCompoundItem compoundItem)
        {
            if (compoundItem.SecondaryComponent == null)
            {
                return compoundItem.Amount;
            }

            // потому что половина продукта составляет половину порции
            return compoundItem.Amount / 2;
        }
    }
}
