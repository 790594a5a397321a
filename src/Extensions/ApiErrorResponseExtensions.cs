/*
 * Classifies an API error by its HTTP status or by its service error code, and a match on either
 * one is enough.
 */
using System.Net;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Extensions;

internal static class ApiErrorResponseExtensions
{
    public static bool IsUnauthorized(this ApiErrorResponse error)
    {
        return error.HttpStatus == HttpStatusCode.Unauthorized ||
               error.ErrorCode == ApiErrors.ReauthorizationRequired;
    }

    /// <summary>
    /// PIN не подтвержден на сервере — невалидный токен (http code 404; api code 40417).
    /// </summary>
    public static bool IsNotVerifyPin(this ApiErrorResponse error)
    {
        // Because of the OR, any HTTP 404 counts here, whatever the error code is.
        return error.HttpStatus == HttpStatusCode.NotFound ||
               error.ErrorCode == ApiErrors.NotVerifyPin;
    }
}
