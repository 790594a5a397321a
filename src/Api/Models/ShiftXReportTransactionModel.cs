/*
 * Per-operation row of an X report: ticket count and cash, cashless and total sums, without the
 * tax summaries of the close-shift row.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    internal sealed class ShiftXReportTransactionModel
    {
        public string OperationType { get; set; }

        public int TicketsAmount { get; set; }

        public decimal CashSum { get; set; }

        public decimal CashlessSum { get; set; }

        public decimal TotalSum { get; set; }
    }
}
