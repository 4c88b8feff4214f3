/*
 * Turns an order's items into receipt Item models, in order: products and services map one to one,
 * and each compound item is expanded into the items its CompoundItem builds.
 */
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Models;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project
{
    internal static class PluginItemFactory
    {
        /// <summary>
        /// Позиции заказа (продукты, услуги, составные блюда) с модификаторами для подробного чека
        /// </summary>
        public static IEnumerable<Item> GetOrderItems(IOrder order)
        {
            foreach (var orderItem in order.Items)
            {
                // An item of any other kind yields nothing. Being an iterator, the method does no
                // work until enumerated, and enumerating again reads order.Items again.
                switch (orderItem)
                {
                    case IOrderProductItem productItem:
                        yield return new Item(productItem);
                        break;
                    case IOrderServiceItem serviceItem:
                        yield return new Item(serviceItem);
                        break;
                    case IOrderCompoundItem compoundItem:
                        foreach (var item in new CompoundItem(compoundItem).CreateComponentItem())
                        {
                            yield return item;
                        }
                        break;
                }
            }
        }
    }
}
