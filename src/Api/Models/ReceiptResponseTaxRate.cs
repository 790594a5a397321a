/*
 * One row of a receipt's tax breakdown: the tax type string, its integer rate and tax code, and
 * the decimal sum charged at that rate.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    using Newtonsoft.Json;

    internal sealed class ReceiptResponseTaxRate
    {
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "rate")]
        public int Rate { get; set; }

        [JsonProperty(PropertyName = "taxCode")]
        public int TaxCode { get; set; }

        [JsonProperty(PropertyName = "sum")]
        public decimal Sum { get; set; }
    }
}
