/*
 * Sends each request through a chain of IRequestHandler wrappers, or straight to HttpClient when
 * none was added, and blocks until the response arrives. The innermost wrapper receives this
 * executor, so the chain ends in Execute.
 */
using System.Net.Http;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Handlers;

#nullable enable
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Queries
{
    /// <inheritdoc/>
    internal sealed class QueryExecutor : IQueryExecutor
    {
        private IQueryExecutor? rootHandler;

        public HttpClient? HttpClient { get; set; }

        public HttpResponseMessage Send(HttpRequestMessage request)
        {
            if (rootHandler != null)
            {
                return rootHandler.Execute(HttpClient!, request);
            }

            return Execute(HttpClient!, request);
        }

        /// <summary>
        /// The first handler wraps this executor and each later one wraps the current root. The
        /// last handler added is therefore outermost and runs first.
        /// </summary>
        public IQueryExecutor WrapBy(IRequestHandler handler)
        {
            if (rootHandler == null)
            {
                rootHandler = handler.Wrap(this);
            }
            else
            {
                rootHandler = handler.Wrap(rootHandler);
            }

            return this;
        }

        /// <summary>
        /// Blocks on SendAsync. HttpClient must be set before Send, because Send passes it with the
        /// null-forgiving operator.
        /// </summary>
        public HttpResponseMessage Execute(HttpClient client, HttpRequestMessage request)
        {
            return client.SendAsync(request).GetAwaiter().GetResult();
        }
    }
}
