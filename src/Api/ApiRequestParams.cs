/*
 * Bundles the path, optional body, optional headers and HTTP method of one request for
 * ApiClient.Send, and uses POST when no method is given.
 */
using System.Net.Http;

#nullable enable
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api
{
    internal sealed class ApiRequestParams
    {
        public ApiRequestParams(
            string path,
            object? body = null,
            ApiRequestHeaders? headers = null,
            HttpMethod? method = null)
        {
            _path = path;
            _body = body;
            _headers = headers;
            _method = method;
        }

        /// <summary>
        /// With this overload, a call such as new ApiRequestParams(path, headers) binds headers to
        /// the headers parameter. With only the first constructor, that call would bind headers to
        /// body and send it as JSON.
        /// </summary>
        public ApiRequestParams(
            string path,
            ApiRequestHeaders? headers = null,
            HttpMethod? method = null)
            : this(path, null, headers, method)
        {
        }

        /// <summary>
        /// A null _method becomes POST, so callers must pass HttpMethod.Get explicitly for reads.
        /// </summary>
        public HttpMethod Method => _method ?? HttpMethod.Post;

        public string Path => _path;

        public object? Body => _body;

        public ApiRequestHeaders? Headers => _headers;

        private readonly string _path;
        private readonly object? _body;
        private readonly ApiRequestHeaders? _headers;
        private readonly HttpMethod? _method;
    }
}
