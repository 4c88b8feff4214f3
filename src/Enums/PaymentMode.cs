namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Enums
{
    /// <summary>
    /// Типы оплат фискального регистратора (номер - код оплаты устройства)
    /// </summary>
    internal enum PaymentMode
    {
        Cash = 0,
        Card = 1,
        Cheque = 2,
        Voucher = 3,
        Coupon = 4
    }
}
