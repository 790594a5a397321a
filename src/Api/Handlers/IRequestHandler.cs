/*
 * An executor that can also wrap another executor, forming a chain of request handlers.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Handlers
{
    using Queries;

    internal interface IRequestHandler : IQueryExecutor
    {
        IQueryExecutor Wrap(IQueryExecutor handler);
    }
}
