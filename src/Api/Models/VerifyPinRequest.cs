/*
 * Body that VerifyPinHandler posts to driver/verify-pin, pairing the register's registration
 * number with its PIN.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    using Newtonsoft.Json;

    internal sealed class VerifyPinRequest
    {
        [JsonProperty(PropertyName = "registrationNumber")]
        public string RegistrationNumber { get; set; }

        [JsonProperty(PropertyName = "pin")]
        public string Pin { get; set; }
    }
}
