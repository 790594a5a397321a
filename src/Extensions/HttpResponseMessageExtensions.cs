/*
 * Turns a fiscal service HTTP reply into a typed result. A successful reply is deserialized into
 * the expected type. An error reply becomes a failure carrying the service's error object when its
 * body parses as one, and anything else becomes a DeviceException. The body is read synchronously
 * once and handed to the error parser, so the content is not read a second time.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Extensions
{
    internal static class HttpResponseMessageExtensions
    {
        public static ApiResult<TResponse> HandleResponse<TResponse>(this HttpResponseMessage response,
            string path,
            ILog logger,
            JsonSerializerSettings serializerSettings)
        {
            var body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            var statusCode = (int)response.StatusCode;

            // On an error status, a 400 whose body parses as ApiErrorResponse returns Failure. A
            // 500 with an HTML or empty body gets null from the parser and throws with the status
            // code and raw body.
            if (!response.IsSuccessStatusCode)
            {
                logger.Error($"Response {statusCode} on {path}: {body}");

                var apiError = response.TryExtractErrorResponse(body, serializerSettings);
                if (apiError != null)
                {
                    return ApiResult<TResponse>.Failure(apiError);
                }

                throw new DeviceException(string.Format(PluginResources.ErrorHttpStatus, statusCode, body));
            }

            // A success status with a blank body is treated as an error, since there is nothing to
            // deserialize.
            if (string.IsNullOrWhiteSpace(body))
            {
                logger.Error($"Empty response on {path}");
                throw new DeviceException(PluginResources.ErrorEmptyResponse);
            }

            logger.Info($"Response {statusCode} on {path}: {body}");

            try
            {
                var dto = JsonConvert.DeserializeObject<TResponse>(body, serializerSettings);
                // A body holding the JSON literal null deserializes to null. Throwing
                // JsonException here routes it through the same catch as malformed JSON.
                if (dto == null)
                {
                    throw new JsonException("Deserialization returned null");
                }

                return ApiResult<TResponse>.Success(dto);
            }
            catch (JsonException ex)
            {
                logger.Error($"Deserialization error on {path}: {ex.Message}");
                throw new DeviceException(PluginResources.ErrorDeserialization);
            }
        }

        /// <summary>
        /// This overload reads the body itself, for callers that have not read it yet; a blank body
        /// gives null.
        /// </summary>
        public static ApiErrorResponse TryExtractErrorResponse(this HttpResponseMessage response, JsonSerializerSettings serializerSettings)
        {
            var responseBody = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            if (string.IsNullOrWhiteSpace(responseBody))
            {
                return null;
            }

            return TryExtractErrorResponse(response, responseBody, serializerSettings);
        }

        public static ApiErrorResponse TryExtractErrorResponse(this HttpResponseMessage response, string responseBody, JsonSerializerSettings serializerSettings)
        {
            if (string.IsNullOrWhiteSpace(responseBody))
            {
                return null;
            }

            try
            {
                var apiError = JsonConvert.DeserializeObject<ApiErrorResponse>(responseBody, serializerSettings);
                if (apiError != null)
                {
                    // The HTTP status is not part of the JSON body, so it is copied from the
                    // response onto the parsed error.
                    apiError.HttpStatus = response.StatusCode;
                }

                return apiError;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
