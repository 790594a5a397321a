/*
 * Cash deposit and withdrawal totals with their counts, as returned for the cash-transaction
 * query.
 */
using Newtonsoft.Json;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    /// <summary>
    /// Ответ метода <c>GET driver/cash-transaction</c>.
    /// </summary>
    internal sealed class CashTransactionResponse
    {
        /// <summary>Общая сумма внесения — выплаты наличных по ФР.</summary>
        [JsonProperty("totalAmount")]
        public double TotalAmount { get; set; }

        /// <summary>
        /// The totals are double here, unlike the decimal amounts in CashOperationRequest and
        /// CashOperationResponse, so comparing them needs an explicit conversion.
        /// </summary>
        [JsonProperty("withdrawTotal")]
        public double WithdrawTotal { get; set; }

        [JsonProperty("withdrawCount")]
        public int WithdrawCount { get; set; }

        [JsonProperty("depositTotal")]
        public double DepositTotal { get; set; }

        [JsonProperty("depositCount")]
        public int DepositCount { get; set; }
    }
}
