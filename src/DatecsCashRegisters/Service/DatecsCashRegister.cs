namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Reflection;
    using System.Runtime.InteropServices;

    using Microsoft.Extensions.DependencyInjection;

    using Brarovo.Front.Api.Data.Device;
    using Brarovo.Front.Api.Data.Device.Tasks;
    using Brarovo.Front.Api.Data.Orders;
    using Brarovo.Front.Api.Devices;
    using Brarovo.Front.Api.DatecsCashRegisterPlugin;
    using Brarovo.Front.Api.Exceptions;
    using DatecsCashRegisterPlugin.Interface;
    using DatecsCashRegisterPlugin.Service.DatecsExecuteCommands;
    using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;
    using Resources;
    using UI;
    using Newtonsoft.Json;

    [Localizable(false)]
    internal sealed partial class DatecsCashRegister : ICashRegister
    {
        private const string PARTIAL_PAYMENT_VAT_DEFAULT = "Б";

        //Предоплата - пустая транзакция
        private const int _prepaymentEmptyTransaction = 1;

        // OpenTransaction - Операция возврата
        private const string OPEN_TRANSACTION = "1";

        // TransactionStatus - Проверяем открыт чек или нет
        private const string STATUS_OF_THE_BILL = "T";

        // Дубликат чека  
        private const string RECEIPT_DUPLICATE = "1";

        // Номер последнего чека - 00000008
        private const string GET_LAST_NUMBER_CHECK = "";

        // Пароль кассира
        private const string OPERATOR_PASSWORD = "0000";

        // FR_PROCESS_NAME - имя процесса с которым будет работать стартпак, необходим для начала работы и отсоединения стартпак
        private const string FR_PROCESS_NAME = "FP3530";

        // _progID - уникальное имя стартпак при автоматическом подключении 
        private const string _progID = "FP3530.CFD_BGR";

        // SalesPOShift - X отчет
        private const string X_REPORT = "2";

        // SalesPOShift - Z отчет
        private const string PRINT_Z_REPORT = "0";

        // OptionsMSecPulse - Параметры на импулса на отворачане на касовото чекмедже от програмиста 
        // Датекс касовите чекмеджета използват импулс от типа н.о (ступ 50 ms) сиграл от регистрарата за отвариане се използват тези параметри
        // На Дисплей и Powermate касови чекмеджета са фиксирани и настройки не се правят
        private const string OPTIONS_M_SEC_PULSE = "50";

        // OptionsDrawerMode - Чекмедже касови апорти или не
        // OptionsDrawerKickOutRcptStart - Отварне чекмедже при започване на чек
        private const string CLOSED_DRAWER = "0";

        // -  Задължително в този формат
        private const string DEFAULT_VALUE = "00000000000";

        // OptionsBill - чек за касов апарат за получателя "И" - край
        // OptionIsBilInFiscalReceipt - няма
        private const string EXTENDED_INVOICE_RECEIPT = "I";

        // OptionsDrawerKickOutRcptStart - Отварне чекмедже при започване на чек
        private const string OPEN_DRAWER = "1";

        private const int SUCCESS_RESULT = 0;


        /// <summary>
        /// Номер команды получения служебного отчета закрытия дня
        /// </summary>
        private const int CMD_Z_X_REPORT = 69;
        /// <summary>
        /// Номер команды открытия чека
        /// </summary>
        private const int CMD_FISCAL_OPEN = 48;

        /// <summary>
        /// Номер команды открытия чека фактуры
        /// </summary>
        private const int CMD_INIT_INVOICE = 66;

        /// <summary>
        /// Номер команды диагностической информации
        /// </summary>
        private const int CMD_DIAGNOSTIC_INFORMATION = 71;

        /// <summary>
        /// Номер команды дубликата чека
        /// </summary>
        private const int CMD_DUPLICATE_RECEIPT = 109;

        /// <summary>
        /// Номер команды ресет памяти
        /// </summary>
        private const int RESET_MEMORY = 128;

        /// <summary>
        /// Номер команды статус принтера
        /// </summary>
        private const int CMD_PRINTER_STATUS = 74;

        /// <summary>
        /// Команда внесения/выравнивания средств
        /// </summary>
        private const int COMMAND_CASH_IN_CASH_OUT = 70;

        private static Guid _deviceId;

        /// <summary>
        /// Реализация api стартпак версия 3.67 для работы с кассовым апаратом 
        /// </summary>
        private static dynamic _fP;

        /// <summary>
        /// Тип класса api стартпак версия 3.67 для работы с кассовым апаратом 
        /// </summary>
        private Type _fPType;

        /// <summary>
        /// Индикатор коммуникации
        /// </summary>
        private bool _isCom;

        /// <summary>
        /// ip адрес принтера
        /// </summary>
        private string _ipAddress;

        /// <summary>
        /// ip порт принтера
        /// </summary>
        private int _ipPort;

        /// <summary>
        /// com порт принтера
        /// </summary>
        private string _comPort;

        /// <summary>
        /// Скорость принтера
        /// </summary>
        private string _baudRate;

        /// <summary>
        /// Код ошибки 
        /// </summary>
        private int _errorCode;

        /// <summary>
        /// Сообщения об ошибке 
        /// </summary>
        private string _errorCodeMessage;

        /// <summary>
        /// Количество чеков
        /// </summary>
        private string _fiscalReceiptCount;

        private string _unp;

        private ICashRegisterInfo _cashRegisterInfo;



        /// <summary>
        /// Низкоуровневая настройки принтера
        /// </summary>
        private readonly IDatecsCashRegisterSettings _datecsCashRegisterSettings;

        private readonly IPluginContextWrapper _pluginContext;

        private readonly IStorage _storage;

        public DatecsCashRegister(Guid deviceId, IServiceProvider serviceProvider)
        {
            _datecsCashRegisterSettings = serviceProvider.GetRequiredService<IDatecsCashRegisterSettings>();
            _pluginContext = serviceProvider.GetRequiredService<IPluginContextWrapper>();
            _storage = serviceProvider.GetRequiredService<IStorage>();

            DeviceId = deviceId;

            _deviceId = deviceId;

            InitCashRegisterInfo();
        }

        private void InitCashRegisterInfo()
        {
            _cashRegisterInfo = PluginContext.Operations.TryGetCashRegisterInfoById(DeviceId);
        }

        internal static void InitInvoice(IViewManager viewManager)
        {
            NumberInputDialogResult invoiceBeginningNumber = (NumberInputDialogResult) viewManager.ShowInputDialog(Resources.Resource.EnterBeginningInvoiceNumber, InputDialogTypes.Number, null, null, null);
            NumberInputDialogResult invoiceEndNumber = (NumberInputDialogResult) viewManager.ShowInputDialog(Resources.Resource.EnterEndInvoiceNumber, InputDialogTypes.Number, null, null, null);

            if (invoiceBeginningNumber == null || invoiceEndNumber == null)
            {                 
                PluginContext.Operations.AddNotificationMessage(Resources.Resource.DatecsFiscalDriverPluginString, Resources.Resource.ButtonTextCancel, null);
                return;
            }

            var outputValue = string.Empty;

            var openNumberinvoice = invoiceBeginningNumber.Number.ToString();
            var closeNumberinvoice = invoiceEndNumber.Number.ToString();
            var invoiceRange = openNumberinvoice + "," + closeNumberinvoice;



            FiscalCommand(() => ExecuteCommands.CmdCommand(_fP, CMD_INIT_INVOICE, invoiceRange, ref outputValue));

            if (_fP.lastError_Code == 0)
            {
                PluginContext.Operations.AddNotificationMessage(Resources.Resource.DatecsFiscalDriverPluginString, Resources.Resource.ExecutedSuccessfullyString, null);
            }
            else
            {
                PluginContext.Operations.AddWarningMessage(Resources.Resource.DatecsFiscalDriverPluginString, Resources.Resource.ExecutedNotSuccessfullyString, null);
            }
        }

        internal static void PrintDuplicateReceipt()
        {
            var outputValue = string.Empty;

            FiscalCommand(() => ExecuteCommands.CmdCommand(_fP, CMD_DUPLICATE_RECEIPT, RECEIPT_DUPLICATE, ref outputValue));
        }

        internal static void PrintDiagnosticInformation()
        {
            var outputValue = string.Empty;
            string emptyInputValue = string.Empty;

            FiscalCommand(() => ExecuteCommands.CmdCommand(_fP, CMD_DIAGNOSTIC_INFORMATION, emptyInputValue, ref outputValue));
        }


        internal static void FiscalCommand(Func<object> func)
        {
            try
            {
                ExecuteCommand(func);
            }
            catch (DeviceException e)
            {
                // Cancelling receipt
                PluginContext.Log.Error(MethodBase.GetCurrentMethod().Name + " ::", e);

                ExecuteReceipt.ReceiptCancel(_fP);

                throw new PaymentActionFailedException(Resources.Resource.ResourceManager.GetString("CommandNotExecutedString"), false);
            }
        }

        #region Явно реализованные методы, которые по сути не реализованы

        public void CustomerDisplayIdle(TimeSpan timeToIdle)
        {
            PluginContext.Log.InfoFormat("{0} :: Device: {1} ({2}).", MethodInfo.GetCurrentMethod().Name, DeviceName, _deviceId);
            throw new NotSupportedException();
        }

        public void CustomerDisplayText(CustomerDisplayTextTask task)
        {
            PluginContext.Log.InfoFormat("{0} :: Device: {1} ({2}).", MethodInfo.GetCurrentMethod().Name, DeviceName, _deviceId);
            throw new NotSupportedException();
        }
        #endregion

        #region Implementation of ICashRegister and IDevice

        public string DeviceName
        {
            get { return GlobalConst.NamePlugin; }
        }

        public Guid DeviceId { get; private set; }
        private readonly Brarovo.Front.Api.ILog _log = PluginContext.Log;
        #endregion

        private Brarovo.Front.Api.Data.Device.State _state = Brarovo.Front.Api.Data.Device.State.DeviceStateUnknown;

        private bool? _shiftOpenOldState = false;

        private void CheckStarted()
        {
            var open = "";
            var items = "";
            var amount = "";
            var tender = "";

            FiscalCommand(() => ExecuteCommands.TransactionStatus(_fP, STATUS_OF_THE_BILL, ref open, ref items, ref amount, ref tender));

            // ReceiptCancel - Операция Аннулирование
            if (open == "1")
            {
                ExecuteReceipt.ReceiptCancel(_fP);
            }


            if (_state != Brarovo.Front.Api.Data.Device.State.Free)
            {
                throw new DeviceNotStartedException(Resources.Resource.ResourceManager.GetString("DeviceNotStartedString", CultureInfo.CurrentCulture));
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
