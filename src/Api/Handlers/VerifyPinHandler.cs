/*
 * Makes sure the register PIN is verified before a request goes on to the wrapped executor. The
 * first request, or the first after Reset, posts the registration number and PIN to
 * driver/verify-pin, and a failed check returns that response in place of sending the request. If
 * the service later replies that the PIN is not verified, the handler verifies again and resends a
 * clone of the request once.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Handlers
{
    using Models;

    using Extensions;

    using Newtonsoft.Json;

    using System.Net.Http;
    using System.Text;

    internal sealed class VerifyPinHandler : RequestHandlerBase
    {
        private readonly ILog logger;
        private readonly JsonSerializerSettings serializerSettings;

        /// <summary>
        /// False at start and after Reset; only a successful verification sets it, and a failed one
        /// leaves it as it was.
        /// </summary>
        private bool isVerified;

        public VerifyPinHandler(JsonSerializerSettings serializerSettings, ILog logger)
        {
            this.logger = logger;
            this.serializerSettings = serializerSettings;

            // Start as empty strings rather than null, so a verify call made before these are set
            // sends empty values, not nulls.
            this.RegistrationNumber = string.Empty;
            this.Pin = string.Empty;
        }

        public string RegistrationNumber { get; set; }

        public string Pin { get; set; }

        public ApiResult<VerifyPinResponse> VerifyPin(HttpClient client)
        {
            return this.VerifyPinInternal(client, out _);
        }

        /// <summary>
        /// Clears the flag only; the next Execute verifies again before forwarding.
        /// </summary>
        public void Reset()
        {
            this.isVerified = false;
        }

        public override HttpResponseMessage Execute(HttpClient client, HttpRequestMessage request)
        {
            if (!this.isVerified)
            {
                this.logger.Info("PIN verification is required. Verifying...");

                _ = this.VerifyPinInternal(client, out HttpResponseMessage responseVerify);

                if (!responseVerify.IsSuccessStatusCode)
                {
                    return responseVerify;
                }

                responseVerify.Dispose();
            }

            HttpResponseMessage response = this.Call.Execute(client, request);

            if (!response.IsSuccessStatusCode)
            {
                ApiErrorResponse apiError = response.TryExtractErrorResponse(this.serializerSettings);

                // Only a not-verified error triggers the retry; other errors are returned as they
                // came.
                if (apiError != null && apiError.IsNotVerifyPin())
                {
                    this.logger.Warn("PIN has not been verified. Verifying...");
                    response.Dispose();

                    _ = this.VerifyPinInternal(client, out HttpResponseMessage responseVerify);

                    if (!responseVerify.IsSuccessStatusCode)
                    {
                        return responseVerify;
                    }

                    responseVerify.Dispose();

                    // No header has to change here, so the clone is resent as it is, and a second
                    // failure is returned to the caller.
                    using (HttpRequestMessage requestVerified = request.Clone())
                    {
                        response = this.Call.Execute(client, requestVerified);
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Blocks on the HTTP call and returns the parsed result, while the raw response goes out
        /// through the out parameter so Execute can hand it back on failure.
        /// </summary>
        private ApiResult<VerifyPinResponse> VerifyPinInternal(HttpClient client, out HttpResponseMessage response)
        {
            const string path = "driver/verify-pin";

            using (var request = new HttpRequestMessage(HttpMethod.Post, path))
            {
                string jsonContent = JsonConvert.SerializeObject(new VerifyPinRequest
                {
                    RegistrationNumber = this.RegistrationNumber,
                    Pin = this.Pin
                }, this.serializerSettings);

                request.Content = new StringContent(jsonContent, Encoding.UTF8, ApiClient.JsonMediaType);

                this.logger.Request(request);

                response = client.SendAsync(request).GetAwaiter().GetResult();

                var apiResult = response.HandleResponse<VerifyPinResponse>(path, this.logger, this.serializerSettings);

                if (apiResult.IsSuccess)
                {
                    this.isVerified = true;
                    
                    this.logger.Info("PIN is verified successfully.");
                }

                return apiResult;
            }
        }
    }
}
