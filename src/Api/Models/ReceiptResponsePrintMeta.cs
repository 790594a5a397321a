/*
 * One print line attached to a registered receipt, giving a name, a quantity and both a base sum
 * and a final sum for that line.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    using Newtonsoft.Json;

    internal sealed class ReceiptResponsePrintMeta
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "qty")]
        public decimal Qty { get; set; }

        [JsonProperty(PropertyName = "baseSum")]
        public decimal BaseSum { get; set; }

        [JsonProperty(PropertyName = "finalSum")]
        public decimal FinalSum { get; set; }
    }
}
