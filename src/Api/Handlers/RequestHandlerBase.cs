/*
 * Base of the handler chain, where Wrap stores the next executor in Call and returns this handler.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Handlers
{
    using Queries;

    using System.Net.Http;

    internal abstract class RequestHandlerBase : IRequestHandler
    {
        public IQueryExecutor Call { get; private set; }

        public abstract HttpResponseMessage Execute(HttpClient client, HttpRequestMessage request);

        /// <summary>
        /// Returning this lets calls nest, as in a.Wrap(b.Wrap(c)); Call stays null until Wrap has
        /// run.
        /// </summary>
        public IQueryExecutor Wrap(IQueryExecutor handler)
        {
            this.Call = handler;
            return this;
        }
    }
}
