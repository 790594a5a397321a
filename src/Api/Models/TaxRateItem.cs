/*
 * One tax combination offered by the service, received as VatRate and StRate strings paired with
 * an integer calculation item attribute code.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    using Newtonsoft.Json;

    internal sealed class TaxRateItem
    {
        [JsonProperty(PropertyName = "vatRate")]
        public string VatRate { get; set; }

        [JsonProperty(PropertyName = "stRate")]
        public string StRate { get; set; }

        [JsonProperty(PropertyName = "calculationItemAttributeCode")]
        public int CalculationItemAttributeCode { get; set; }
    }
}
