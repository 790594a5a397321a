/*
 * Carries the fields of the record made when a shift is opened. The members have no JsonProperty
 * attributes, so their JSON names come from the C# names and the serializer settings, and Date
 * stays a raw string.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    internal sealed class OpenShiftResponse
    {
        public string ReceiptType { get; set; }

        public string ReceiptName { get; set; }

        public string Date { get; set; }

        public string Cashier { get; set; }

        public string CustomerTin { get; set; }

        public string LocationOriginalAddress { get; set; }

        public int ShiftNumber { get; set; }

        public string CashRegisterVersion { get; set; }

        public string RegistrationNumber { get; set; }

        public string FmNumber { get; set; }

        public int FdNumber { get; set; }

        public string FiscalMark { get; set; }
    }
}
