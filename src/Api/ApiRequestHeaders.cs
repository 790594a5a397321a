/*
 * Holds the optional header values that ApiClient.ApplyHeaders adds to a request; Document is the
 * preset ApiClient's commands use.
 */
#nullable enable
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api
{
    /// <summary>
    /// Устанавливаемые в запрос заголовки.
    /// </summary>
    internal sealed class ApiRequestHeaders
    {
        private const string ResponseTypeJson = "JSON";
        /// <summary>
        /// A null value means no WIDTH-RECEIPT header is sent; Document always sets it.
        /// </summary>
        public int? WidthReceipt { get; set; }

        public string? ResponseType { get; set; }

        /// <summary>
        /// Заголовки с шириной чека и типом ответа "JSON".
        /// </summary>
        public static ApiRequestHeaders Document(int receiptWidth)
        {
            return new ApiRequestHeaders
            {
                WidthReceipt = receiptWidth,
                ResponseType = ResponseTypeJson
            };
        }
    }
}
