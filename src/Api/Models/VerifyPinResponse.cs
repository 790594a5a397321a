/*
 * Reply to a successful PIN check. FmExpirationDate is a plain DateTime here, unlike in
 * StateShiftResponse, so a JSON null in that field makes deserialization throw.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    using Newtonsoft.Json;
    using System;

    internal sealed class VerifyPinResponse
    {
        [JsonProperty(PropertyName = "registrationNumber")]
        public string RegistrationNumber { get; set; }

        [JsonProperty(PropertyName = "fiscalModuleNumber")]
        public string FiscalModuleNumber { get; set; }

        [JsonProperty(PropertyName = "fmExpirationDate")]
        public DateTime FmExpirationDate { get; set; }
    }
}
