using System;
using System.Diagnostics;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Enums;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Models
{
    [DebuggerDisplay("NameProduct {" + nameof(NameProduct) + "} " +
        ":Amount {" + nameof(Amount) + "} : " +
        "MeasuringUnitName {" + nameof(MeasuringUnitName) + "} : " +
        "Price {" + nameof(Price) + "} : " +
        "ResultSum{" + nameof(ResultSum) + "} : " +
        "TaxPercentage {TaxPercentage}")]
    internal class Modifier
    {
        /// <summary>
        /// Получить название продукта.
        /// </summary>
        public string NameProduct { get; private set; }

        /// <summary>
        /// Получить количество продукта.
        /// </summary>
        public decimal Amount { get; protected set; }

        /// <summary>
        /// Получить имя единицы измерения.
        /// </summary>
        public string MeasuringUnitName { get; private set; }

        /// <summary>
        /// Получить сумму с учетом 2х знаков после запятой
        /// </summary>
        public decimal ResultSum { get; private set; }

        /// <summary>
        /// Получить цену товара с учетом 2х знаков после запятой
        /// </summary>
        public decimal Price { get; private set; }

        public decimal Discount => Difference <= 0 ? 0 : Difference;
        public decimal Increase => Difference >= 0 ? 0 : Math.Abs(Difference);

        /// <summary>
        /// Получить буквенный код налоговой ставки
        /// </summary>
        public string TaxId { get; private set; }

        /// <summary>
        /// Общая сумма = цена * кол-во
        /// </summary>
        private decimal TotalOriginalPrice => decimal.Round(Price * Amount, 2, MidpointRounding.AwayFromZero);

        /// <summary>
        /// Разница суммы за модификатор
        /// =(Цена модификатора * Кол-во) - итоговая сумма
        /// Если > 0 => скидка на модификатор
        /// Если < 0 => надбавка на модификатор
        /// </summary>
        private decimal Difference => decimal.Round(TotalOriginalPrice - ResultSum, 2, MidpointRounding.AwayFromZero);

        /// <summary>
        /// Создает экземпляр Item по данным из модификатора позиции продукта из заказа
        /// </summary> 
        /// <param name = "modifierItem" > модификатор позиции продукта из заказа </param>
        public Modifier(IOrderModifierItem modifierItem) : this(
            string.IsNullOrEmpty(modifierItem.Product.FullName) ? modifierItem.Product.Name : modifierItem.Product.FullName,
            modifierItem.Amount,
            modifierItem.Product.MeasuringUnit.Name,
            modifierItem.Price,
            modifierItem.ResultSum,
            modifierItem.Product.TaxCategory?.VatPercent)
        {
        }

        public Modifier(
            string nameProduct,
            decimal amount,
            string measuringUnitName,
            decimal price,
            decimal resultSum,
            decimal? taxPercent)
        {
            NameProduct = nameProduct;
            Amount = amount;
            MeasuringUnitName = measuringUnitName;
            Price = decimal.Round(price, 2, MidpointRounding.AwayFromZero);
            ResultSum = decimal.Round(resultSum, 2, MidpointRounding.AwayFromZero);
            TaxId = GetVATLetter(taxPercent);
        }

        /// <summary>
        /// Получить ID налогового процента.
        /// </summary>
        protected static string GetVATLetter(decimal? taxDecimal)
        {
            if (taxDecimal == null)
            {
                return VATPerc.Б.ToString();
            }

            if (!Enum.IsDefined(typeof(VATPerc), (int)taxDecimal))
            {
                return VATPerc.Б.ToString();
            }

            var taxId = ((VATPerc)(int)taxDecimal).ToString();
            return taxId;
        }
    }
}
