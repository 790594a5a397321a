/*
 * Receipt details returned after a cash deposit or withdrawal, read from JSON by explicit key
 * names.
 */
using Newtonsoft.Json;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    /// <summary>
    /// Ответ на deposit/withdraw — параметры только что пробитого чека
    /// внесения/выплаты наличных.
    /// </summary>
    internal sealed class CashOperationResponse
    {
        [JsonProperty("receiptType")]
        public string ReceiptType { get; set; }

        [JsonProperty("receiptName")]
        public string ReceiptName { get; set; }

        /// <summary>
        /// The date is kept as the raw string from the server, with no parsing or format check.
        /// </summary>
        [JsonProperty("date")]
        public string Date { get; set; }

        [JsonProperty("cashier")]
        public string Cashier { get; set; }

        [JsonProperty("customerTin")]
        public string CustomerTin { get; set; }

        [JsonProperty("locationOriginalAddress")]
        public string LocationOriginalAddress { get; set; }

        /// <summary>
        /// ShiftNumber stays 0 if the key is missing from the reply.
        /// </summary>
        [JsonProperty("shiftNumber")]
        public int ShiftNumber { get; set; }

        [JsonProperty("taxSystemName")]
        public string TaxSystemName { get; set; }

        /// <summary>
        /// Amount is decimal, matching CashOperationRequest, so the amount sent and the amount
        /// returned compare without conversion.
        /// </summary>
        [JsonProperty("amount")]
        public decimal Amount { get; set; }

        [JsonProperty("cashRegisterVersion")]
        public string CashRegisterVersion { get; set; }

        [JsonProperty("registrationNumber")]
        public string RegistrationNumber { get; set; }

        [JsonProperty("fmNumber")]
        public string FmNumber { get; set; }
    }
}
