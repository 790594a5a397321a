/*
 * Sits in a chain of IQueryExecutor handlers and puts an access token on each request it forwards.
 * With no token held it first posts the stored login and password to driver/auth, then sets the
 * Authorization header and passes the request to the wrapped executor. If the reply is an error
 * the service marks as unauthorized, it signs in again and sends a clone with the new token, so a
 * lapsed token costs exactly one retry. Each successful sign-in stores the token and raises
 * OnAuthorizationComplete.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Handlers
{
    using Models;

    using Extensions;

    using Newtonsoft.Json;

    using System;
    using System.Net.Http;
    using System.Text;

    internal sealed class AuthHandler : RequestHandlerBase
    {
        private const string Path = "driver/auth";
        private const string HeaderAuthorization = "Authorization";

        private readonly JsonSerializerSettings serializerSettings;
        private readonly ILog logger;
        /// <summary>
        /// Null until the first successful sign-in and again after Unauthorize; a null or empty
        /// value makes the next Execute sign in before sending.
        /// </summary>
        private string accessToken;

        /// <summary>
        /// Raised after each successful sign-in, whether it came from Auth or from inside Execute.
        /// </summary>
        public event EventHandler OnAuthorizationComplete;

        public AuthHandler(JsonSerializerSettings serializerSettings, ILog logger)
        {
            this.serializerSettings = serializerSettings;
            this.logger = logger;
        }

        public string Login { get; set; }

        public string Password { get; set; }

        public ApiResult<AuthResponse> Auth(HttpClient client)
        {
            return this.AuthInternal(client, out _);
        }

        public void Unauthorize()
        {
            this.accessToken = null;
        }

        public override HttpResponseMessage Execute(HttpClient client, HttpRequestMessage request)
        {
            if (string.IsNullOrEmpty(this.accessToken))
            {
                this.logger.Info("Authorization is required. Authorization...");

                _ = this.AuthInternal(client, out HttpResponseMessage responseAuth);

                // A failed sign-in returns the auth response itself, so the caller sees the
                // driver/auth error in place of a reply to its own request.
                if (!responseAuth.IsSuccessStatusCode)
                {
                    return responseAuth;
                }

                responseAuth.Dispose();
            }

            // TryAddWithoutValidation passes the token exactly as stored, with no scheme prefix
            // and no header format check.
            request.Headers.TryAddWithoutValidation(HeaderAuthorization, this.accessToken);

            HttpResponseMessage response = this.Call.Execute(client, request);

            if (!response.IsSuccessStatusCode)
            {
                ApiErrorResponse apiError = response.TryExtractErrorResponse(this.serializerSettings);

                // Only an error classed as unauthorized triggers the retry; any other failure is
                // returned unchanged.
                if (apiError != null && apiError.IsUnauthorized())
                {
                    this.logger.Warn("Not logged in. Authorization...");
                    response.Dispose();

                    _ = this.AuthInternal(client, out HttpResponseMessage responseAuth);

                    if (!responseAuth.IsSuccessStatusCode)
                    {
                        return responseAuth;
                    }

                    responseAuth.Dispose();

                    // An HttpRequestMessage that was already sent cannot be sent again, so a clone
                    // goes out with its header replaced. This happens once, and a second
                    // unauthorized reply reaches the caller as is.
                    using (var requestAuthorized = request.Clone())
                    {
                        if (!string.IsNullOrEmpty(this.accessToken))
                        {
                            if (requestAuthorized.Headers.Contains(HeaderAuthorization))
                            {
                                requestAuthorized.Headers.Remove(HeaderAuthorization);
                            }

                            requestAuthorized.Headers.TryAddWithoutValidation(HeaderAuthorization, this.accessToken);
                        }

                        response = this.Call.Execute(client, requestAuthorized);
                    }
                }
            }

            return response;
        }

        private ApiResult<AuthResponse> AuthInternal(HttpClient client, out HttpResponseMessage response)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, Path))
            {
                string jsonContent = JsonConvert.SerializeObject(new AuthRequest { Login = this.Login, Password = this.Password }, this.serializerSettings);
                request.Content = new StringContent(jsonContent, Encoding.UTF8, ApiClient.JsonMediaType);

                this.logger.Request(request);

                // Blocks on the async send, and any exception from SendAsync surfaces to the
                // caller unwrapped.
                response = client.SendAsync(request).GetAwaiter().GetResult();

                var apiResult = response.HandleResponse<AuthResponse>(Path, this.logger, this.serializerSettings);

                if (apiResult.IsSuccess)
                {
                    this.accessToken = apiResult.Data.AccessToken;

                    this.logger.Info("Authorization was successful. Access token received and stored.");

                    this.OnAuthorizationComplete?.Invoke(this, EventArgs.Empty);
                }

                return apiResult;
            }
        }
    }
}
