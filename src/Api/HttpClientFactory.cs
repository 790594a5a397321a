/*
 * Builds the HttpClient for the current settings and keeps the one it built last, disposing that
 * client when a new one is made or when the factory is disposed. The internal constructor lets one
 * given HttpMessageHandler serve every client the factory builds, because those clients do not
 * dispose it.
 */
using System;
using System.Net.Http;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;

#nullable enable
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api
{
    internal sealed class HttpClientFactory : IDisposable
    {
        private readonly HttpMessageHandler? _customHandler;

        private HttpClient? currentClient;

        public HttpClientFactory()
        {

        }

        internal HttpClientFactory(HttpMessageHandler handler)
        {
            _customHandler = handler ?? throw new ArgumentNullException(nameof(handler));
        }

        /// <summary>
        /// Создаёт новый <see cref="HttpClient"/> под заданные настройки. При повторном вызове
        /// предыдущий клиент утилизируется — это позволяет применять таймаут
        /// «на лету», без перезагрузки плагина.
        /// </summary>
        public HttpClient Create(Settings settings)
        {
            // Only absolute http or https URLs pass. A relative path or any other scheme throws
            // before DisposeCurrent runs, so the previous client stays undisposed.
            if (!Uri.TryCreate(settings.BaseUrl, UriKind.Absolute, out var baseUri) ||
                (baseUri.Scheme != Uri.UriSchemeHttp && baseUri.Scheme != Uri.UriSchemeHttps))
            {
                throw new DeviceException(string.Format(
                    PluginResources.ErrorBaseUrlInvalid, settings.BaseUrl));
            }

            if (settings.RequestTimeout <= 0)
            {
                throw new DeviceException(string.Format(
                    PluginResources.ErrorRequestTimeoutInvalid,
                    settings.RequestTimeout));
            }

            // The trailing slash makes relative paths append to the base. A base ending in /api
            // becomes .../api/, so driver/x-report resolves under api instead of replacing that
            // segment.
            var normalizedBase = baseUri.ToString().TrimEnd('/') + "/";

            DisposeCurrent();

            // With disposeHandler: false, the shared handler stays usable after DisposeCurrent
            // disposes this client on the next Create.
            currentClient = _customHandler != null
                ? new HttpClient(_customHandler, disposeHandler: false)
                : new HttpClient();
            currentClient.BaseAddress = new Uri(normalizedBase);
            // RequestTimeout is taken as seconds, so 30 gives each request a 30-second limit.
            currentClient.Timeout = TimeSpan.FromSeconds(settings.RequestTimeout);

            return currentClient;
        }

        public void Dispose()
        {
            DisposeCurrent();
        }


        /// <summary>
        /// Exceptions from Dispose are swallowed so that a new client can still be created; the
        /// field is cleared in either case.
        /// </summary>
        private void DisposeCurrent()
        {
            try
            {
                currentClient?.Dispose();
            }
            catch
            {
                // Ignored
            }

            currentClient = null;
        }
    }
}
