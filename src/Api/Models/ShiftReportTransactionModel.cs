/*
 * Breakdown of one operation type within the close-shift report, with its ticket count, its cash,
 * cashless and total sums, and two tax summaries.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    using Newtonsoft.Json;

    using System.Collections.Generic;

    internal sealed class ShiftReportTransactionModel
    {
        [JsonProperty(PropertyName = "operationType")]
        public string OperationType { get; set; }

        [JsonProperty(PropertyName = "ticketsAmount")]
        public int TicketsAmount { get; set; }

        [JsonProperty(PropertyName = "cashSum")]
        public decimal CashSum { get; set; }

        [JsonProperty(PropertyName = "cashlessSum")]
        public decimal CashlessSum { get; set; }

        [JsonProperty(PropertyName = "totalSum")]
        public decimal TotalSum { get; set; }

        /// <summary>
        /// Typed as Dictionary&lt;string, object&gt;, so Newtonsoft.Json leaves nested values as
        /// JToken objects and simple values as primitives; each entry must be cast by whoever reads
        /// it.
        /// </summary>
        [JsonProperty(PropertyName = "vatSummary")]
        public Dictionary<string, object> VatSummary { get; set; }

        [JsonProperty(PropertyName = "stSummary")]
        public Dictionary<string, object> StSummary { get; set; }
    }
}
