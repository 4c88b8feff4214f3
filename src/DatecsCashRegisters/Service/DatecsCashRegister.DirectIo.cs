using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Enums;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service
{
	/// <summary>
	/// Расширение для устройства "фискальный регистратор".
	/// </summary>
	sealed partial class DatecsCashRegister : ICashRegister
	{
/// <summary>
/// Выполняет команду который принимает в аргументах действие и выполняет его.
/// </summary>
/// <param name="action">Действие с методом возвращающим результат его выполнения</param>
private static void ExecuteCommand(Func<object> action)
{
	//Получаем название функции, которая выполняет назначенную команду.
	var actionName = PluginHelpers.GetMethodName(action.GetMethodInfo().Name);

	//DebugInfo
	PluginHelpers.Debug(PluginContext.Log,
		$"{MethodBase.GetCurrentMethod().Name}." + actionName + " :: started");

	//Вызываем наш фискальный регистратор с переданной функцией.
	dynamic eResult = action();

	//Создаем строковую переменную для возможного кода ошибки
	var lastErrorString = string.Empty;

	//Создадим строковую переменную и присвом ей пустую строку:
	var errorCode = "";

	//Если результат выполнения действия не равен 0
	if(eResult != 0)
	{
		//Обрабатываем ошибку
		try
		{
			//Вызываем метод, который занимается проверкой кода ошибки
			ExecuteCommands.CmdCommand(_fP, 0x20, "", ref errorCode);

			//И записываем в переменную
			lastErrorString = ((ErrorCode)Int32.Parse(errorCode.Split(',')[1])).ToString();
		}
		catch(Exception exception)
		{
			//Записываем в лог это исключение, столкнулись с ошибкой с получением кода закрытия
			PluginContext.Log.Warn(exception.Message);
		}

		//пишем в логах наименование метода, и наличие ошибки
		PluginContext.Log.Error($"{MethodBase.GetCurrentMethod().Name}." + actionName + " :: Command not executed.");

		//Отлавливаем код ошибки, и выводим в лог
		PluginContext.Log.Error($"{MethodBase.GetCurrentMethod().Name}." + actionName + " :: Error code - " + errorCode);

		//При ошибке отменяем чек
		ExecuteReceipt.ReceiptCancel(_fP);

		//Выбрасываем исключение
		throw new Api.Exceptions.PaymentActionFailedException(@"LastError: " + lastErrorString + " "
			+ Resource.ResourceManager.GetString("CommandNotExecutedString", CultureInfo.CurrentCulture) + " "
			+ errorCode + " " + Environment.NewLine, false);
	}
	//DebugInfo
	PluginHelpers.Debug(PluginContext.Log,
		$"{MethodBase.GetCurrentMethod().Name}." + actionName + " :: finished");
}

		/// <summary>
		/// Печать нефискальтных данных
		/// </summary>
		private void PrintNonFiscalData(XElement data)
		{
			var printerLines = PrintHelpers.GetTextLines(data);

			if(printerLines.Count > 0)
			{
				PrintNonFiscalData(new string('-', 30));

				foreach(var line in printerLines)
				{
					ExecuteCommand(() => _fP.printText(line));
					PluginHelpers.Debug(PluginContext.Log, "Line added: " + line);
				}
			}
		}

		private void PrintNonFiscalData(string data)
		{
			//Запускаем наш метод, который выполняет основное действие в коде.
			ExecuteCommand(() => _fP.printText(data));
			PluginHelpers.Debug(PluginContext.Log, "Line added: " + data);
		}

		public static void
			PrintCopyOfDocument(
			int documentNumber)
		{
			var answer = "";

			ExecuteCommand(() => ExecuteCommands.execute_119_klen_Print_Document(_fP, /*printDuplicate: */"P",
				/*action: */">",
				/*ARGS: */"A", documentNumber.ToString(),
				ref answer));
			PluginContext.Log.InfoFormat("{0} :: _fP, P, >, A, Document number: {1}, Result: {2}",
				MethodBase.GetCurrentMethod().Name, documentNumber, answer);
		}

		/// <summary>
		/// Выполняет одну из команд устройства по его идентификатору.
		/// </summary>
		/// <param name="task">Задание которое будет выполнено устройством.</param>
		/// <param name="cashier">Кассир который выполняет задание.</param>
		/// <param name="viewManager">Менеджер продуктов.</param>
		/// <returns>Результат выполнения задания.</returns>
		public DirectIoResult DirectIo(DirectIoTask task, IUser cashier, IViewManager viewManager)
		{
			if(task.CommandCode == null) throw new ArgumentNullException("CommandCode");

			var result = new DirectIoResult
			{
				ResultData = new Dictionary<string, string>{{ "Message", "OK" }}
			};

			PluginContext.Log.Info(string.Format("{0} :: '{1} ({2})' started.",
				MethodBase.GetCurrentMethod().Name, DeviceName, DeviceId));

			try
			{
				switch(task.CommandCode)
				{
					case "PrintLastReceipt":
						PluginContext.Log.Info(string.Format("{0} (PrintLastReceipt) :: '{1} ({2})' started.",
							MethodBase.GetCurrentMethod().Name, DeviceName, DeviceId));
						PrintDuplicateReceipt();
						break;
					case "PrintDiagnosticInfo":
						PrintDiagnosticInformation();
						break;
					case "PrintPeriodicReport":
						PluginContext.Log.Info(string.Format("{0} (PrintPeriodicReport) :: '{1} ({2})' started.",
							MethodBase.GetCurrentMethod().Name, DeviceName, DeviceId));
						PluginStartWindowHelpers.StartWindowUsers();
						PluginStartWindowHelpers.ThreadJoin();
						//Перевіряємо, щоб результат роботи вікна повернув не пустий результат(Натис кнопку ОК)
						var resultWindow = PluginStartWindowHelpers.GetResult();

						if(!String.IsNullOrEmpty(resultWindow.Item2))
						{
							PrintPeriodicReport(resultWindow);

							result = new DirectIoResult
							{
								ResultData = new Dictionary<string, string>
								{
									{ "Message", Resource.CommandSuccessfulString ?? "" }
								}
							};
						}
						else
							result.ResultData =
								new Dictionary<string, string> //Результат - помилка
								{
									{
										"Error",

										Resource.CommandNotExecutedString ?? ""
									}
								};

						break;
				}
			}
			catch(Exception exception)
			{
				var failMsg = $"{Resource.ResourceManager.GetString("CommandUnSuccessfulString", CultureInfo.CurrentCulture)}{Environment.NewLine}{exception.Message}";
				result.ResultData = new Dictionary<string, string>{{ "Message", failMsg }};
				PluginContext.Log.Error(string.Format("{0} ::  {1} ({2})", MethodBase.GetCurrentMethod().Name, DeviceName,
					DeviceId), exception);
				throw;
			}

			return result;
		}
	}
}
