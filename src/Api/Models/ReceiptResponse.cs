/*
 * Receives the registered receipt as the service returns it, read through explicit JsonProperty
 * names. It echoes the request's operation type, payment sums and origin reference. It adds the
 * register and shift identity, the ticket number, one entry per good, the tax sums grouped by rate
 * and a list of print lines. It also carries the fiscal data of the registered document: FD
 * number, fiscal mark and QR link.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    internal sealed class ReceiptResponse
    {
        [JsonProperty(PropertyName = "operationType")]
        public string OperationType { get; set; }

        [JsonProperty(PropertyName = "receiptType")]
        public string ReceiptType { get; set; }

        [JsonProperty(PropertyName = "receiptName")]
        public string ReceiptName { get; set; }

        /// <summary>
        /// A DateTime, so a date the serializer cannot parse throws during deserialization instead
        /// of arriving as text.
        /// </summary>
        [JsonProperty(PropertyName = "date")]
        public DateTime Date { get; set; }

        [JsonProperty(PropertyName = "cashier")]
        public string Cashier { get; set; }

        [JsonProperty(PropertyName = "customerTin")]
        public string CustomerTin { get; set; }

        [JsonProperty(PropertyName = "locationOriginalAddress")]
        public string LocationOriginalAddress { get; set; }

        [JsonProperty(PropertyName = "ticketNumber")]
        public int TicketNumber { get; set; }

        [JsonProperty(PropertyName = "shiftNumber")]
        public int ShiftNumber { get; set; }

        [JsonProperty(PropertyName = "taxSystemName")]
        public string TaxSystemName { get; set; }

        /// <summary>
        /// Goods gives per-line price, cost and tax rates; PrintMeta further down is a separate
        /// list with its own name, quantity and base and final sums per line.
        /// </summary>
        [JsonProperty(PropertyName = "goods")]
        public List<ReceiptResponseGood> Goods { get; set; }

        [JsonProperty(PropertyName = "paySum")]
        public decimal PaySum { get; set; }

        [JsonProperty(PropertyName = "deliverySum")]
        public decimal DeliverySum { get; set; }

        [JsonProperty(PropertyName = "cashlessSum")]
        public decimal CashlessSum { get; set; }

        [JsonProperty(PropertyName = "cashSum")]
        public decimal CashSum { get; set; }

        [JsonProperty(PropertyName = "payType")]
        public string PayType { get; set; }

        /// <summary>
        /// Each entry pairs a tax type and rate with a tax code and the summed amount charged at
        /// it.
        /// </summary>
        [JsonProperty(PropertyName = "taxRateData")]
        public List<ReceiptResponseTaxRate> TaxRateData { get; set; }

        [JsonProperty(PropertyName = "totalSum")]
        public decimal TotalSum { get; set; }

        [JsonProperty(PropertyName = "cashRegisterVersion")]
        public string CashRegisterVersion { get; set; }

        [JsonProperty(PropertyName = "registrationNumber")]
        public string RegistrationNumber { get; set; }

        [JsonProperty(PropertyName = "fmNumber")]
        public string FmNumber { get; set; }

        [JsonProperty(PropertyName = "fdNumber")]
        public int FdNumber { get; set; }

        [JsonProperty(PropertyName = "fiscalMark")]
        public string FiscalMark { get; set; }

        [JsonProperty(PropertyName = "qrLink")]
        public string QrLink { get; set; }

        /// <summary>
        /// Nullable, so a reply with this key missing or null yields null rather than zero, and the
        /// same holds for the reference back to an earlier document.
        /// </summary>
        [JsonProperty(PropertyName = "originFdNumber")]
        public int? OriginFdNumber { get; set; }

        [JsonProperty(PropertyName = "originFnSerialNumber")]
        public string OriginFnSerialNumber { get; set; }

        [JsonProperty(PropertyName = "braratroCashier")]
        public string BraratroCashier { get; set; }

        [JsonProperty(PropertyName = "printMeta")]
        public List<ReceiptResponsePrintMeta> PrintMeta { get; set; }
    }
}
