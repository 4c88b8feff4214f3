/*
 * JSON message shapes for the same exchange. The response classes map upper-case keys such as
 * SUCCESS and ERRORMSG onto properties through JsonProperty, so deserialization depends on those
 * exact key names. FPBookIn and FPOpenCheckRequest also serialize themselves through GetBytes, and
 * FPCheckItem carries one receipt line.
 */
using Newtonsoft.Json;
using System;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin
{
	public class FAPushResponse
	{
		/// <summary>
		/// NeedRetry is filled from the SUCCESS key, so it holds whatever the server sends as
		/// SUCCESS.
		/// </summary>
		[JsonProperty("SUCCESS")]
		public bool NeedRetry { get; set; }

		[JsonProperty("QRCODEDATA")]
		public string QrCodeData { get; set; }

		[JsonProperty("ERRORMSG")]
		public string ErrorMessage { get; set; }
	}

    /// <summary>
    /// Besides the shared SUCCESS, QRCODEDATA and ERRORMSG keys, it reads three invoice-state
    /// flags; a key that is absent from the JSON leaves its flag false.
    /// </summary>
    public class FAQueryItemResponse
    {
        [JsonProperty("SUCCESS")]
        public bool Success { get; set; }

        [JsonProperty("QRCODEDATA")]
        public string QrCodeData { get; set; }

        [JsonProperty("ERRORMSG")]
        public string ErrorMessage { get; set; }

        [JsonProperty("INVOICENOTFOUND")]
        public bool InvoiceNotPring { get; set; }

        [JsonProperty("INVOICEOFF0")]
        public bool InvoiceOff0 { get; set; }

        [JsonProperty("INVOICEOFF")]
        public bool InvoiceOff { get; set; }
    }

	public class FPRegisterResponce
	{
		[JsonProperty("SUCCESS")]
		public bool Success { get; set; }

		[JsonProperty("DATETIME")]
		public DateTime DateTime { get; set; }

		[JsonProperty("SYSTEMID")]
		public string SystemId { get; set; }

		[JsonProperty("EXTTAXNUM")]
		public string ExtTaxNumber { get; set; }

		[JsonProperty("EMAIL")]
		public string Email { get; set; }

        [JsonProperty("ERRORMSG")]
        public string ErrorMsg { get; set; }
    }

	/// <summary>
	/// Mirrors FPRegisterResponce without its SUCCESS and ERRORMSG keys, and has no GetBytes of its
	/// own.
	/// </summary>
	public class FPRegisterRequest
	{
		[JsonProperty("DATETIME")]
		public DateTime DateTime { get; set; }

		[JsonProperty("SYSTEMID")]
		public string SystemId { get; set; }

		[JsonProperty("EXTTAXNUM")]
		public string ExtTaxNumber { get; set; }

		[JsonProperty("EMAIL")]
		public string Email { get; set; }
	}


    public class FPBookIn
    {
        [JsonProperty("SYSTEMID")]
        public string SystemId { get; set; }

        [JsonProperty("TOKEN")]
        public string Token { get; set; }

        [JsonProperty("CASHDESK")]
        public string CashDesk { get; set; }

        public byte[] GetBytes()
        {
            var json = JsonConvert.SerializeObject(this);
            var bytes = System.Text.Encoding.Unicode.GetBytes(json);
            return bytes;
        }
    }


    /// <summary>
    /// Has no JsonProperty attributes, so Json.NET uses the C# property names such as Row and Summa
    /// as its keys.
    /// </summary>
    public class FPCheckItem
    {
        public string Row { get; set; }

        public string OperationNum { get; set; }

        public decimal Summa { get; set; }

        public decimal Amount { get; set; }

        /// <summary>
        /// Тип проводимого расчета    
        /// false - обычный расчет;
        ///true - расчет по возврату.
        /// </summary>
        public bool IsReturn { get; set; }

        /// <summary>
        /// Скидка
        /// </summary>
        public decimal? Discount { get; set; }
    }

    public class FPOpenCheckRequest
    {
        [JsonProperty("SYSTEMID")]
        public string SystemId { get; set; }

        [JsonProperty("TOKEN")]
        public string Token { get; set; }

        [JsonProperty("CASHDESK")]
        public string CashDesk { get; set; }

        [JsonProperty("FPTAX")]
        public string FPTax { get; set; }

        [JsonProperty("TEST")]
        public bool Test { get; set; }

        public byte[] GetBytes()
        {
            var json = JsonConvert.SerializeObject(this);
            // Uses UTF-8 here, whereas the other GetBytes methods produce UTF-16, so the same JSON
            // text yields different bytes depending on the request type.
            var bytes = System.Text.Encoding.UTF8.GetBytes(json);
            return bytes;
        }
    }
}
