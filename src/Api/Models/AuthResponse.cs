/*
 * Successful authorization reply, mapped from JSON by explicit keys. The access token arrives in
 * the same object as the cashier, taxpayer and fiscal memory details.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    /// <summary>
    /// Ответ на авторизацию в ФП (только успешный вариант).
    /// </summary>
    internal sealed class AuthResponse
    {
        /// <summary>
        /// Токен авторизации.
        /// </summary>
        [JsonProperty("accessToken")]
        public string AccessToken { get; set; }

        [JsonProperty("fullName")]
        public string FullName { get; set; }

        [JsonProperty("cashierName")]
        public string CashierName { get; set; }

        [JsonProperty("tin")]
        public string Tin { get; set; }

        [JsonProperty("registrationNumber")]
        public string RegistrationNumber { get; set; }

        [JsonProperty("fiscalMemoryNumber")]
        public string FiscalMemoryNumber { get; set; }

        /// <summary>
        /// Elements are left as untyped objects, so their JSON shape is not checked during
        /// deserialization.
        /// </summary>
        [JsonProperty("taxSystemCodes")]
        public List<object> TaxSystemCodes { get; set; }

        [JsonProperty("calcItemAttrCodes")]
        public List<object> CalcItemAttrCodes { get; set; }

        [JsonProperty("locationOriginalAddress")]
        public string LocationOriginalAddress { get; set; }

        /// <summary>
        /// The three numeric codes are int, and each keeps 0 if its key is absent from the JSON.
        /// </summary>
        [JsonProperty("entrepreneurshipObjectCode")]
        public int EntrepreneurshipObjectCode { get; set; }

        [JsonProperty("businessActivityCode")]
        public int BusinessActivityCode { get; set; }

        [JsonProperty("taxAuthorityDepartmentCode")]
        public int TaxAuthorityDepartmentCode { get; set; }
    }
}
