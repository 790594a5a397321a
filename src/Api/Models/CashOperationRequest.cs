using Newtonsoft.Json;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    /// <summary>
    /// Body для <c>POST /driver/cash-transaction/deposit</c> и
    /// <c>POST /driver/cash-transaction/withdraw</c>.
    /// </summary>
    internal sealed class CashOperationRequest
    {
        [JsonProperty("amount")]
        public decimal Amount { get; set; }
    }
}
