/*
 * Interim X report of the current shift: header fields, one row per operation type, and totals for
 * cash, cashless, deposits, withdrawals and CashTotal. There are no JsonProperty names, so mapping
 * rests on member names and the serializer settings.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    internal sealed class XReportResponse
    {
        public string ReceiptType { get; set; }

        public string ReceiptName { get; set; }

        public string Date { get; set; }

        public string Cashier { get; set; }

        public string CustomerTin { get; set; }

        public string LocationOriginalAddress { get; set; }

        public int ShiftNumber { get; set; }

        public string TaxSystemName { get; set; }

        public ShiftXReportTransactionModel[] ShiftReportTransactions { get; set; }

        public decimal TotalCashSum { get; set; }

        public decimal TotalCashlessSum { get; set; }

        public decimal TotalSum { get; set; }

        public decimal DepositTotal { get; set; }

        public decimal WithdrawalTotal { get; set; }

        public decimal CashTotal { get; set; }

        public string CashRegisterVersion { get; set; }

        public string RegistrationNumber { get; set; }

        public string FmNumber { get; set; }

        /// <summary>
        /// Nullable here, unlike the int FdNumber of the close-shift and open-shift models, so a
        /// report without a document number yields null instead of zero.
        /// </summary>
        public int? FdNumber { get; set; }

        public string FiscalMark { get; set; }
    }
}
