/*
 * Builds an unsent copy of an HTTP request so the same call can be sent again, since HttpClient
 * will not send one message instance twice.
 */
using System.Net.Http;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Extensions
{
    internal static class HttpRequestMessageExtensions
    {
        /// <summary>
        /// Создать неотправленный клон запроса.
        /// </summary>
        public static HttpRequestMessage Clone(this HttpRequestMessage request)
        {
            // The clone gets a copy of the original's body and content headers, so disposing one
            // message leaves the other's content readable for a later resend.
            var clone = new HttpRequestMessage(request.Method, request.RequestUri)
            {
                Version = request.Version
            };

            if (request.Content != null)
            {
                clone.Content = new ByteArrayContent(request.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
                foreach (var header in request.Content.Headers)
                {
                    clone.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            foreach (var header in request.Headers)
            {
                // TryAddWithoutValidation skips header parsing, so values already on the original
                // are copied as they are.
                clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            foreach (var property in request.Properties)
            {
                clone.Properties.Add(property);
            }

            return clone;
        }
    }
}
