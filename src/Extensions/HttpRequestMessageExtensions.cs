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
            // The clone shares the original's Content object rather than a copy, so disposing one
            // message's content also disposes the other's.
            var clone = new HttpRequestMessage(request.Method, request.RequestUri)
            {
                Content = request.Content,
                Version = request.Version
            };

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
