/*
 * One good line of a registered receipt as the service returns it, with price, quantity, cost,
 * unit and integer tax rates. GoodPrice and GoodCost sit beside GoodBasePrice and GoodBaseCost,
 * two pairs the service fills on their own.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    using Newtonsoft.Json;

    internal sealed class ReceiptResponseGood
    {
        [JsonProperty(PropertyName = "goodName")]
        public string GoodName { get; set; }

        [JsonProperty(PropertyName = "goodPrice")]
        public decimal GoodPrice { get; set; }

        [JsonProperty(PropertyName = "goodQuantity")]
        public decimal GoodQuantity { get; set; }

        [JsonProperty(PropertyName = "goodCost")]
        public decimal GoodCost { get; set; }

        /// <summary>
        /// Integer rates here, whereas ReceiptPosition sends byte codes and TaxRateItem receives
        /// strings.
        /// </summary>
        [JsonProperty(PropertyName = "vatRate")]
        public int VatRate { get; set; }

        [JsonProperty(PropertyName = "stRate")]
        public int StRate { get; set; }

        [JsonProperty(PropertyName = "measure")]
        public string Measure { get; set; }

        [JsonProperty(PropertyName = "sgtin")]
        public string Sgtin { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "goodBaseCost")]
        public decimal GoodBaseCost { get; set; }

        [JsonProperty(PropertyName = "goodBasePrice")]
        public decimal GoodBasePrice { get; set; }
    }
}
