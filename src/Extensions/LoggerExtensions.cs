/*
 * Logging helpers that record which method started or finished, and which HTTP request is being
 * sent, including its full body.
 */
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Extensions
{
    internal static class LoggerExtensions
    {
        /// <summary>
        /// Записать сообщение о начале выполнения метода.
        /// </summary>
        public static void MethodStarted(this ILog logger, [CallerMemberName] string methodName = "")
        {
            // CallerMemberName fills methodName with the calling member's name, so only an
            // explicit blank argument reaches this throw.
            if (string.IsNullOrWhiteSpace(methodName))
            {
                throw new ArgumentException(nameof(methodName));
            }

            logger.Info(methodName);
        }

        /// <summary>
        /// Записать сообщение об успешном завершении метода.
        /// </summary>
        public static void MethodFinished(this ILog logger, [CallerMemberName] string methodName = "")
        {
            if (string.IsNullOrWhiteSpace(methodName))
            {
                throw new ArgumentException(nameof(methodName));
            }

            logger.Info($"{methodName} - OK");
        }

        /// <summary>
        /// Записать в лог информацию об HTTP-запросе.
        /// </summary>
        public static void Request(this ILog logger, HttpRequestMessage request)
        {
            // Blocks on the async version so synchronous callers can log a request.
            RequestAsync(logger, request).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Асинхронно записать в лог информацию об HTTP-запросе.
        /// </summary>
        public static async Task RequestAsync(this ILog logger, HttpRequestMessage request)
        {
            var method = request.Method;
            // OriginalString logs the URI as it was given, relative or absolute, without
            // normalisation.
            var path = request.RequestUri.OriginalString;

            // The whole body is read and logged; a request without content logs only the method
            // and path.
            if (request.Content == null)
            {
                logger.Info($"{method} {path}");
            }
            else
            {
                var content = await request.Content.ReadAsStringAsync();
                logger.Info($"{method} {path} | Body: {content}");
            }
        }
    }
}
