/*
 * State of the current shift as the service reports it. Both dates are nullable, so a missing or
 * null value deserializes as null instead of failing.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    using Newtonsoft.Json;
    using System;

    internal sealed class StateShiftResponse
    {
        [JsonProperty(PropertyName = "shiftOpened")]
        public bool ShiftOpened { get; set; }

        [JsonProperty(PropertyName = "openShiftDateTime")]
        public DateTime? OpenShiftDateTime { get; set; }

        [JsonProperty(PropertyName = "fmExpirationDate")]
        public DateTime? FmExpirationDate { get; set; }
    }
}
