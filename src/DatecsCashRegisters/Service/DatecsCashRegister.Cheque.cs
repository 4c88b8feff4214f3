/*
 * Turns the front's cheque and report requests into printer commands. DoCheque routes a cheque
 * task. A single zero placeholder sale and a cheque already completed in this operation context
 * return register data without printing. Otherwise the task goes to Refund, to DoFiscalInvoice
 * when it is an invoice and fiscal invoices are switched on, or to DoFiscalCheque.
 * PrintPeriodicReport maps a report type either to a helper wrapped in ExecuteCommand or to raw
 * command 119. The paths share the device object _fP and the per-receipt fields
 * _fiscalReceiptCount and _unp.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.UI;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;
using static Brarovo.Front.Api.DatecsCashRegisterPlugin.Windows.View.WindowUsers;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service
{
	internal sealed partial class DatecsCashRegister : ICashRegister
	{
		/// <summary>
		/// Метод для печати перидодического отчета нужного типа.
		/// </summary>
		internal void PrintPeriodicReport((TypeReport typeReport, string firstDate, string secondDate) dataForReport)
		{
			var answer = "";
			var p = "";
			// result stays 0 for the first three cases, because ExecuteCommand throws on a device
			// error by itself. Only the raw CmdCommand cases set a code for the check below.
			int result = 0;

			// A type with no case sends nothing, leaves result at 0 and returns without error.
			switch (dataForReport.typeReport)
			{
				case TypeReport.MonthlyReportByDateRange:
					ExecuteCommand(() => ExecuteCommands.execute_079_report_FMByDateRange_Short(_fP, dataForReport.firstDate, dataForReport.secondDate));
					break;
				case TypeReport.ReportByNumber:
					ExecuteCommand(() => ExecuteCommands.execute_119_klen_Print_Document(_fP, "P", ">", "A", dataForReport.firstDate, ref answer));
					break;
				case TypeReport.ReportByNumberRange:
					ExecuteCommand(() => ExecuteCommands.execute_119_klen_Print_DocsInRange(_fP, "P", ">", "A", dataForReport.firstDate, dataForReport.secondDate, ref answer));
					break;
				case TypeReport.ZReportByDateRange:
					// The parameter text is "P", a type letter, then both dates, comma-separated.
					// For example, dates d1 and d2 give "P,Z,d1,d2". The four raw cases differ
					// only in that letter: Z, X, P or F.
					p = "P,Z," + dataForReport.firstDate + "," + dataForReport.secondDate;
					result = ExecuteCommands.CmdCommand(_fP, 119, p, ref answer);
					break;
				case TypeReport.XReportByDateRange:
					p = "P,X," + dataForReport.firstDate + "," + dataForReport.secondDate;
					result = ExecuteCommands.CmdCommand(_fP, 119, p, ref answer);
					break;
				case TypeReport.InvoicesReportByDateRange:
					p = "P,P," + dataForReport.firstDate + "," + dataForReport.secondDate;
					result = ExecuteCommands.CmdCommand(_fP, 119, p, ref answer);
					break;
				case TypeReport.FiscalReportByDateRange:
					p = "P,F," + dataForReport.firstDate + "," + dataForReport.secondDate;
					result = ExecuteCommands.CmdCommand(_fP, 119, p, ref answer);
					break;
			}

			// A non-zero code from CmdCommand is logged with the method name and rethrown as
			// InvalidOperationException, so the caller sees no partial success.
			if (result != 0)
			{
				var errorMessage = "Error during printing report";
				PluginContext.Log.Error($"{System.Reflection.MethodBase.GetCurrentMethod().Name} :: {errorMessage} :: Error code : {result}");
				throw new InvalidOperationException(errorMessage);
			}
		}

		public CashRegisterResult DoBillCheque(BillTask billTask, IViewManager viewManager)
		{
			PluginContext.Log.InfoFormat($"{System.Reflection.MethodBase.GetCurrentMethod().Name} :: Device: {{0}} ({{1}}).", DeviceName, _deviceId);
			
			// Nothing is sent to the device for a bill; the front only gets the current register
			// data.
			return GetCashRegisterData();
		}

		/// <summary>
		/// Необходимость печати имени гостя.
		/// </summary>
		private bool NeedPrintGuestName => _datecsCashRegisterSettings?.PrintGuestName?.Value == true;

		/// <summary>
		/// Выполнить фискальный документ.
		/// </summary>
		public CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager, IOperationDataContext context, IOperationService operationService)
		{
			_log.StartMethod(new string('=', 30));
			_log.DebugInfo("chequeTask", chequeTask);
			// The placeholder check runs before CheckStarted, so the placeholder cheque returns
			// even when the device is not started.
			if (!IsFiscalOperation(chequeTask.Sales))
				return GetCashRegisterData();
			CheckStarted();
			_log.Debug(chequeTask);
			// The per-receipt fields are passed by ref so the helper can reset them.
			// DoFiscalInvoice later saves them with the order.
			SalesHelper.InitializeFields(ref _fiscalReceiptCount, ref _unp);
			// Guards against printing the same cheque twice when the operation context already
			// records a success.
			if (IsChequeOperationSuccessful(chequeTask, context))
				return GetCashRegisterData();
			// Refunds are tested before invoices, so a refunded invoice is handled inside Refund,
			// which reads the invoice flag from the stored order.
			if (SalesHelper.IsRefund(chequeTask))
				return Refund(chequeTask, viewManager);

			if (SalesHelper.IsInvoice(chequeTask) && Properties.Settings.Default.FiscalInvoices)
				return DoFiscalInvoice(chequeTask, viewManager, context);

			return DoFiscalCheque(chequeTask, viewManager, context);
		}

		/// <summary>
		/// Метод проверяет, является ли данная операция фискальной.
		/// </summary>
		/// <param name="sales">Продажи.</param>
		private bool IsFiscalOperation(List<ChequeSale> sales)
		{
			_log.StartMethod();
			var isFiscalOperation = true;
			// Only a one-sale list can be the placeholder. Such a sale has Sum 0, Price 0 and an
			// empty ProductId, for example a card-only cheque. That makes the result false, and
			// DoCheque returns without printing.
			if (sales.Count() == 1)
			{
				// фиктивная операция, нужная, чтобы пробить чек с безналичной оплатой
				// для того, чтобы не трогать код Front и не создавать фиктивную продажу, 
				// сначала проводится обычный чек с пустой суммой (без нал), а затем чек с безналичной оплатой с пустой продажей
				isFiscalOperation = !sales.Any(x => x.Sum == 0 && x.Price == 0 && x.ProductId == new Guid());
			}
			_log.FinishMethod(data: isFiscalOperation);
			return isFiscalOperation;
		}

		/// <summary>
		/// Печатает имя гостя на чеке.
		/// </summary>
		private void PrintGuestName(string name, ChequeSale sale)
		{
			_log.StartMethod();

			// Nothing prints when the sale's guest name is empty or equals name. For example, name
			// "Ann" and GuestName "Ann" skip the command.
			if (name != sale.GuestName && !string.IsNullOrEmpty(sale.GuestName))
			{
				_log.DebugInfo($"ReceiptFiscalText(_fP, {sale.GuestName})");
				FiscalCommand(() => ExecuteReceipt.ReceiptFiscalText(_fP, sale.GuestName));
			}
			_log.FinishMethod();
		}
	}
}
