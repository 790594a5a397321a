/*
 * Body of a receipt registration request: the operation type string, the pay, delivery and total
 * sums split into cash and cashless, the list of positions, and an optional reference to an
 * earlier document by FD number and FN serial number.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    using Newtonsoft.Json;

    using System.Collections.Generic;

    internal sealed class ReceiptRequest
    {
        [JsonProperty(PropertyName = "operationType")]
        public string OperationType { get; set; }

        [JsonProperty(PropertyName = "paySum")]
        public decimal PaySum { get; set; }

        [JsonProperty(PropertyName = "deliverySum")]
        public decimal DeliverySum { get; set; }

        [JsonProperty(PropertyName = "totalSum")]
        public decimal TotalSum { get; set; }

        [JsonProperty(PropertyName = "totalCashSum")]
        public decimal TotalCashSum { get; set; }

        [JsonProperty(PropertyName = "totalCashlessSum")]
        public decimal TotalCashlessSum { get; set; }

        /// <summary>
        /// Nullable so a receipt with no origin can leave it unset; whether null is written as a
        /// JSON null or left out depends on NullValueHandling in the serializer settings.
        /// </summary>
        [JsonProperty(PropertyName = "originFdNumber")]
        public int? OriginFdNumber { get; set; }

        [JsonProperty(PropertyName = "originFnSerialNumber")]
        public string OriginFnSerialNumber { get; set; }

        [JsonProperty(PropertyName = "positions")]
        public List<ReceiptPosition> Positions { get; set; }
    }
}
