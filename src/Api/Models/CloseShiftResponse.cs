/*
 * Holds the JSON body the service returns when a shift is closed, read by Newtonsoft.Json through
 * the explicit property names on each member. Beside the header fields naming the register,
 * cashier and shift, it carries a breakdown list with one entry per operation type. It also holds
 * the shift totals for cash, cashless, deposits and withdrawals, and ends with the document number
 * and fiscal mark of the closing record.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    using Newtonsoft.Json;

    using System;
    using System.Collections.Generic;

    internal sealed class CloseShiftResponse
    {
        [JsonProperty(PropertyName = "receiptType")]
        public string ReceiptType { get; set; }
        
        [JsonProperty(PropertyName = "receiptName")]
        public string ReceiptName { get; set; }
        
        /// <summary>
        /// Parsed as a DateTime, unlike the string Date of the open-shift and X-report models, so a
        /// date the serializer cannot read makes the whole deserialization throw.
        /// </summary>
        [JsonProperty(PropertyName = "date")]
        public DateTime Date { get; set; }
        
        [JsonProperty(PropertyName = "cashier")]
        public string Cashier { get; set; }

        [JsonProperty(PropertyName = "customerTin")]
        public string CustomerTin { get; set; }

        [JsonProperty(PropertyName = "locationOriginalAddress")]
        public string LocationOriginalAddress { get; set; }

        [JsonProperty(PropertyName = "shiftNumber")]
        public int ShiftNumber { get; set; }

        [JsonProperty(PropertyName = "taxSystemName")]
        public string TaxSystemName { get; set; }

        /// <summary>
        /// Stays null if the response has no such key, so check it before iterating.
        /// </summary>
        [JsonProperty(PropertyName = "shiftReportTransactions")]
        public List<ShiftReportTransactionModel> ShiftReportTransactions { get; set; }

        [JsonProperty(PropertyName = "totalCashSum")]
        public decimal TotalCashSum { get; set; }

        [JsonProperty(PropertyName = "totalCashlessSum")]
        public decimal TotalCashlessSum { get; set; }

        [JsonProperty(PropertyName = "totalSum")]
        public decimal TotalSum { get; set; }

        [JsonProperty(PropertyName = "depositTotal")]
        public decimal DepositTotal { get; set; }

        [JsonProperty(PropertyName = "withdrawalTotal")]
        public decimal WithdrawalTotal { get; set; }

        [JsonProperty(PropertyName = "cashTotal")]
        public decimal CashTotal { get; set; }

        [JsonProperty(PropertyName = "cashRegisterVersion")]
        public string CashRegisterVersion { get; set; }

        [JsonProperty(PropertyName = "registrationNumber")]
        public string RegistrationNumber { get; set; }

        [JsonProperty(PropertyName = "fmNumber")]
        public string FmNumber { get; set; }

        [JsonProperty(PropertyName = "fdNumber")]
        public int FdNumber { get; set; }

        [JsonProperty(PropertyName = "fiscalMark")]
        public string FiscalMark { get; set; }
    }
}
