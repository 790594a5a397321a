/*
 * Describes one line item of a receipt request as it is sent to the service: kind code, name,
 * price, quantity, cost, measure and two tax byte codes.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    using Newtonsoft.Json;

    internal sealed class ReceiptPosition
    {
        [JsonProperty(PropertyName = "calcItemAttributeCode")]
        public int CalcItemAttributeCode { get; set; }

        [JsonProperty(PropertyName = "sgtin")]
        public string Sgtin { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "price")]
        public decimal Price { get; set; }

        [JsonProperty(PropertyName = "quantity")]
        public decimal Quantity { get; set; }

        /// <summary>
        /// Internal and without a JsonProperty attribute, so the default contract resolver leaves
        /// it out of the JSON and it stays in memory only.
        /// </summary>
        internal string OriginalMeasureName { get; set; }

        [JsonProperty(PropertyName = "cost")]
        public decimal Cost { get; set; }

        [JsonProperty(PropertyName = "measure")]
        public string Measure { get; set; }

        /// <summary>
        /// Vat and St go out as small numbers, not as the VAT_ and ST_ strings of the enum classes.
        /// </summary>
        [JsonProperty(PropertyName = "vat")]
        public byte Vat { get; set; }

        [JsonProperty(PropertyName = "st")]
        public byte St { get; set; }
    }
}
