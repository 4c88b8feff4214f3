// Stand-in for the front program's plug-in API (Brarovo.Front.Api): plain data types that the
// plug-in reads or builds, with the members it uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Brarovo.Front.Api.Data.Device.Documents.Fiscal;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Payments;

namespace Brarovo.Front.Api.Data.Common
{
    public interface ICafeSession { }
}

namespace Brarovo.Front.Api.Data.Security
{
    public interface IUser { }
}

namespace Brarovo.Front.Api.Data.Terminal
{
    public interface IHostTerminalSettings
    {
        CultureInfo Culture { get; }
        CultureInfo UICulture { get; }
    }
}

namespace Brarovo.Front.Api.Data.Payments
{
    public enum EInvoiceType { None, Detailed, Envelope }

    public class OrganizationDetailsInfo
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string AccountingReasonCode { get; set; }
        public string Address { get; set; }
    }
}

namespace Brarovo.Front.Api.Data.Orders
{
    public interface IMeasuringUnit { string Name { get; } }

    public interface ITaxCategory { decimal? VatPercent { get; } }

    public interface IProduct
    {
        string Name { get; }
        string FullName { get; }
        IMeasuringUnit MeasuringUnit { get; }
        ITaxCategory TaxCategory { get; }
    }

    public interface IProductSize { string Name { get; } }

    public interface IOrderItem { }

    public interface IOrderModifierItem
    {
        IProduct Product { get; }
        decimal Amount { get; }
        decimal Price { get; }
        decimal ResultSum { get; }
    }

    public interface IOrderProductItem : IOrderItem
    {
        IProduct Product { get; }
        decimal Amount { get; }
        decimal Price { get; }
        decimal ResultSum { get; }
        decimal? TaxPercent { get; }
        IEnumerable<IOrderModifierItem> AssignedModifiers { get; }
    }

    public interface IOrderServiceItem : IOrderItem
    {
        IProduct Service { get; }
        decimal Price { get; }
        decimal ResultSum { get; }
        decimal? TaxPercent { get; }
    }

    public interface IOrderCompoundItemComponent
    {
        IProduct Product { get; }
        decimal Price { get; }
        decimal ResultSum { get; }
        decimal? TaxPercent { get; }
    }

    public interface IOrderCompoundItem : IOrderItem
    {
        decimal Amount { get; }
        IProductSize Size { get; }
        IOrderCompoundItemComponent PrimaryComponent { get; }
        IOrderCompoundItemComponent SecondaryComponent { get; }
        IEnumerable<IOrderModifierItem> AssignedModifiers { get; }
    }

    public interface IOrder
    {
        Guid Id { get; }
        Guid? StornedOrderId { get; }
        IEnumerable<IOrderItem> Items { get; }
    }

    public interface IPastOrder
    {
        Guid Id { get; }
    }
}

namespace Brarovo.Front.Api.Data.Device
{
    /// <summary>Free is the started, idle device: the same state as Work.</summary>
    public enum State
    {
        Unknown,
        DeviceStateUnknown = Unknown,
        Work,
        Free = Work,
        Fault,
        Failed,
        Stopped,
        Offline
    }

    public class DeviceInfo
    {
        public State State { get; set; }
        public string Comment { get; set; }
        public DeviceSettings Settings { get; set; }
    }
}

namespace Brarovo.Front.Api.Data.Device.Settings
{
    public abstract class DeviceSetting
    {
        public string Name { get; set; }
        public string Label { get; set; }
    }

    public class DeviceBooleanSetting : DeviceSetting { public bool Value { get; set; } }

    public enum DeviceNumberSettingKind { Integer, Decimal }

    public class DeviceNumberSetting : DeviceSetting
    {
        public decimal? Value { get; set; }
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public DeviceNumberSettingKind SettingKind { get; set; }
    }

    public class DeviceStringSetting : DeviceSetting
    {
        public string Value { get; set; }
        public int MaxLength { get; set; }
    }

    public class DeviceCustomEnumSettingValue
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public bool IsDefault { get; set; }
    }

    public class DeviceCustomEnumSetting : DeviceSetting
    {
        public bool IsList { get; set; }
        public List<DeviceCustomEnumSettingValue> Values { get; set; }
    }

    public class FiscalRegisterPaymentType
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class FiscalRegisterTaxItem
    {
        public FiscalRegisterTaxItem(string id, bool isActive, bool isDefault, decimal percent, string name)
        {
            Id = id; IsActive = isActive; IsDefault = isDefault; Percent = percent; Name = name;
        }
        public string Id { get; }
        public bool IsActive { get; }
        public bool IsDefault { get; }
        public decimal Percent { get; }
        public string Name { get; }
    }

    public class DeviceSettings
    {
        public bool Autorun { get; set; }
        public List<DeviceSetting> Settings { get; set; } = new List<DeviceSetting>();
    }

    public class CashRegisterSettings : DeviceSettings
    {
        public string FactoryCode { get; set; }
        public string Description { get; set; }
        public string FriendlyName { get; set; }
        public DeviceNumberSetting Font0Width { get; set; }
        public DeviceCustomEnumSetting OfdProtocolVersion { get; set; }
        public List<FiscalRegisterPaymentType> FiscalRegisterPaymentTypes { get; set; }
        public List<FiscalRegisterTaxItem> FiscalRegisterTaxItems { get; set; }
    }
}

namespace Brarovo.Front.Api.Data.Device.Documents.Fiscal
{
    public class Document
    {
        public XElement Markup { get; set; }
    }
}

namespace Brarovo.Front.Api.Data.Device.Tasks
{
    public class ChequeSale
    {
        public Guid ProductId { get; set; }
        public string Name { get; set; }
        public decimal Amount { get; set; }
        public decimal? Price { get; set; }
        public decimal? Sum { get; set; }
        public decimal? DiscountSum { get; set; }
        public decimal? IncreaseSum { get; set; }
        public string TaxId { get; set; }
        public string GuestName { get; set; }
    }

    public class ChequeCashPayment
    {
        public decimal Sum { get; set; }
        public string PaymentRegisterId { get; set; }
    }

    public class ChequeCardPayment
    {
        public decimal Sum { get; set; }
        public string PaymentRegisterId { get; set; }
    }

    public class ChequeTask
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public Guid OrderId { get; set; }
        public int OrderNumber { get; set; }
        public DateTime OpenTime { get; set; } = DateTime.Now;
        public bool IsRefund { get; set; }
        public string CashierName { get; set; }
        public string TableNumberLocalized { get; set; }
        public bool IsPaymentTypeFastReplacement { get; set; }
        public EInvoiceType EInvoiceType { get; set; }
        public OrganizationDetailsInfo CustomerDetailsInfo { get; set; }
        public List<ChequeSale> Sales { get; set; } = new List<ChequeSale>();
        public List<ChequeCashPayment> CashPayments { get; set; } = new List<ChequeCashPayment>();
        public List<ChequeCardPayment> CardPayments { get; set; } = new List<ChequeCardPayment>();
        public decimal CashPayment => CashPayments.Sum(p => p.Sum);
        public List<Guid> PrepaymentIds { get; set; } = new List<Guid>();
        public decimal PrepaymentSum { get; set; }
        public Document TextAfterCheque { get; set; }
    }

    public class CashRegisterChequeExtensions
    {
        public Guid? PastOrderId { get; set; }
    }

    public class PayInTask { public decimal Sum { get; set; } }
    public class PayOutTask { public decimal Sum { get; set; } }
    public class XReportTask { }
    public class ZReportTask { }
    public class OpenSessionTask { }
    public class BillTask { }
    public class GetCashRegisterStatusTask { }
    public class CustomerDisplayTextTask { }
    public class Ffd11CorrectionTask { }
    public class DirectIoTask { public string CommandCode { get; set; } }
}

namespace Brarovo.Front.Api.Data.Device.Results
{
    public class CashRegisterResult
    {
        public CashRegisterResult(decimal? cashSum, decimal? totalIncomeSum, int? sessionNumber, string serialNumber,
            int? documentNumber, decimal? revenue, string fiscalSign, string dateTime, string message,
            string fiscalStorageNumber, string registrationNumber)
        {
            CashSum = cashSum;
            TotalIncomeSum = totalIncomeSum;
            SerialNumber = serialNumber;
            DocumentNumber = documentNumber;
            DateTime = dateTime;
        }

        public decimal? CashSum { get; }
        public decimal? TotalIncomeSum { get; }
        public string SerialNumber { get; }
        public int? DocumentNumber { get; }
        public string DateTime { get; }
    }

    public class CashRegisterStatus
    {
        public int ErrorCode { get; set; }
        public int SessionStatus { get; set; }
        public string StatusBarInfo { get; set; }
    }

    public class CashRegisterDriverParameters
    {
        public bool CanPrintText { get; set; }
        public bool CanPrintBarcode { get; set; }
        public bool CanPrintLogo { get; set; }
        public bool CanPrintQRCode { get; set; }
        public bool CanUseFontSizes { get; set; }
        public int Font0Width { get; set; }
        public int Font1Width { get; set; }
        public int Font2Width { get; set; }
        public bool IsCancellationSupported { get; set; }
        public bool ZeroCashOnClose { get; set; }
        public bool IsBillTaskSupported { get; set; }
        public bool IsRegisterStatusSupported { get; set; }
        public bool SupportsPayInAfterSessionClose { get; set; }
        public bool PrintNonFiscalPrepayCheque { get; set; }
        public bool PrintDetailedChequeWithPrepay { get; set; }
        public bool IsCustomDuplicateCheckSupported { get; set; }
    }

    public class SupportedCommand
    {
        public SupportedCommand(string code, string name) { Code = code; Name = name; }
        public string Code { get; }
        public string Name { get; }
    }

    public class QueryInfoResult
    {
        public List<SupportedCommand> SupportedCommands { get; set; }
        public bool CapQueryElectronicJournalByLastSession { get; set; }
    }

    public class DirectIoResult
    {
        public Dictionary<string, string> ResultData { get; set; }
    }

    public class BeforeDoChequeActionResult { }

    public class PostResult { }
}
