/*
 * Request payloads sent as JSON bytes: FAPushRequest and FAPushQueryItemRequest serialize
 * themselves with Json.NET, keyed by their C# property names, and encode the text as UTF-16
 * little-endian.
 */
using Newtonsoft.Json;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin
{
	public class FPCashInOut
	{
		/// <summary>
		/// IN is 1 and OUT is 0, so a newly created FPCashInOut defaults to OUT.
		/// </summary>
		public enum CType
		{
			IN = 1,
			OUT = 0

		}

		public CType CashType { get; set; }
		public decimal Sum { get; set; }
	}


	public class FAPushRequest
	{

		#region Card parameters

		/// <summary>
		/// PaymentType is meant to hold a PAYMENT_ value and CardTypeNumber a CARD_ value, but
		/// nothing here checks either one.
		/// </summary>
		public const int PAYMENT_CASH = 0;
		public const int PAYMENT_CARD = 1;

		public const int CARD_DATECS = 1;
		public const int CARD_VISA = 2;
		public const int CARD_BORICA = 3;

		public int PaymentType { get; set; }
		public int CardTypeNumber { get; set; }

		#endregion

		public string SystemId { get; set; }
		public string InvNum { get; set; }
		public string ExtTaxNumber { get; set; }
		public string Email { get; set; }
		public bool IsReturn { get; set; }
		public bool PrintText { get; set; }
		public byte[] GetBytes()
		{
			var json = JsonConvert.SerializeObject(this);
			var bytes = System.Text.Encoding.Unicode.GetBytes(json);
			return bytes;
		}
	}

	public class FAPushQueryItemRequest
	{
		public FAPushQueryItemRequest(string invoiceNum, string systemId)
		{
			InvNum = invoiceNum;
			SystemId = systemId;
		}

		public string SystemId { get; set; }
		public string InvNum { get; set; }

		public byte[] GetBytes()
		{
			var json = JsonConvert.SerializeObject(this);
			var bytes = System.Text.Encoding.Unicode.GetBytes(json);
			return bytes;
		}
	}
}
