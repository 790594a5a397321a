/*
 * Login and password sent under the JSON keys login and password when authorizing with the fiscal
 * server.
 */
using Newtonsoft.Json;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    /// <summary>
    /// Тело запроса авторизации в ФП.
    /// </summary>
    internal sealed class AuthRequest
    {
        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
