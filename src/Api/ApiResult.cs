/*
 * Carries either a parsed success value or an ApiErrorResponse and can only be built through
 * Success or Failure. EnsureSuccess returns the data or throws a DeviceException carrying the
 * server's message.
 */
using System;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;

#nullable enable
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api
{
    internal sealed class ApiResult<T>
    {
        private ApiResult(T data)
        {
            IsSuccess = true;
            Data = data;
        }

        private ApiResult(ApiErrorResponse error)
        {
            IsSuccess = false;
            Error = error;
        }

        public bool IsSuccess { get; }

        public T Data { get; } = default!;

        public ApiErrorResponse? Error { get; }

        public static ApiResult<T> Success(T data) => new ApiResult<T>(data);

        public static ApiResult<T> Failure(ApiErrorResponse error) => new ApiResult<T>(error);

        public T EnsureSuccess()
        {
            if (IsSuccess)
            {
                return Data!;
            }

            // The message prefers ErrorMessage with trailing dots and spaces removed, so "Shift
            // not opened. " becomes "Shift not opened". Without an ErrorMessage, the unknown-code
            // text is formatted with the code, or with "?" when there is no code or no Error.
            var message =
                Error?.ErrorMessage?.TrimEnd('.', ' ') ??
                string.Format(
                    PluginResources.ErrorUnknownApiCode,
                    Error?.ErrorCode?.ToString() ?? "?",
                    string.Empty);

            throw new DeviceException(message);
        }
    }
}
