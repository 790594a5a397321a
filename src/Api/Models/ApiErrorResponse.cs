/*
 * Error body from the driver server; ErrorMessage takes message and falls back to error when
 * message is null.
 */
using System.Net;
using Newtonsoft.Json;

#nullable enable
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models
{
    internal sealed class ApiErrorResponse
    {
        public HttpStatusCode HttpStatus { get; set; }

        [JsonProperty("errorCode")]
        public int? ErrorCode { get; set; }

        [JsonProperty("message")]
        public string? Message { get; set; }

        [JsonProperty("error")]
        public string? Error { get; set; }

        [JsonIgnore]
        public string? ErrorMessage => Message ?? Error;
    }
}
