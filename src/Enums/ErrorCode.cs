/*
 * Gives names to eleven device error results as distinct negative codes, running consecutively
 * from -100001 for an unsupported command down to -100011 for a sale after payment.
 */
namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Enums
{
    /// <summary>
    /// Коды ошибок устройства (ответ команды 0x20)
    /// </summary>
    internal enum ErrorCode
    {
        CommandNotSupported = -100001,
        SyntaxError = -100002,
        ReceiptNotOpen = -100003,
        ReceiptAlreadyOpen = -100004,
        NotConnected = -100005,
        InvalidTaxGroup = -100006,
        PaymentNotComplete = -100007,
        InvoiceRangeExhausted = -100008,
        NotEnoughCash = -100009,
        DocumentNotFound = -100010,
        SaleAfterPayment = -100011
    }
}
