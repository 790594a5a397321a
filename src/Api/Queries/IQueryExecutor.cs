/*
 * One synchronous step that takes an HTTP request and a client and returns a response message.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Queries
{
    using System.Net.Http;

    internal interface IQueryExecutor
    {
        HttpResponseMessage Execute(HttpClient client, HttpRequestMessage request);
    }
}
