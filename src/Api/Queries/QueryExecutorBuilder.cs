/*
 * Collects request handlers and builds a QueryExecutor whose chain runs them in the order Use was
 * called.
 */
using System.Collections.Generic;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Handlers;

#nullable enable
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Queries
{
    /// <summary>
    /// Построитель для <see cref="IQueryExecutor"/>.
    /// </summary>
    internal sealed class QueryExecutorBuilder
    {
        public static QueryExecutorBuilder Create()
        {
            return new QueryExecutorBuilder();
        }

        public QueryExecutorBuilder Use(IRequestHandler requestHandler)
        {
            handlers.Push(requestHandler);
            return this;
        }

        /// <summary>
        /// Use(A).Use(B) pushes A, then B. Build pops B first, which wraps the executor, and A then
        /// wraps B, so A runs first. Popping empties the stack, so a second Build gives an executor
        /// with no handlers.
        /// </summary>
        public QueryExecutor Build()
        {
            var executor = new QueryExecutor();
            while (handlers.Count > 0)
            {
                executor.WrapBy(handlers.Pop());
            }

            return executor;
        }

        private readonly Stack<IRequestHandler> handlers = new Stack<IRequestHandler>();
    }
}
