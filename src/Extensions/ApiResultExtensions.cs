/*
 * Recognizes shift API results that come back as failures but describe a known state rather than a
 * fault.
 */
using System.Net;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Extensions;

internal static class ApiResultExtensions
{
    public static bool IsShiftAlreadyOpened(this ApiResult<OpenShiftResponse> response)
    {
        // Only a failed result with a non-null Error qualifies, and then any HTTP 400 counts,
        // whatever the error code.
        return response is { IsSuccess: false, Error: { } error } &&
               (error.HttpStatus == HttpStatusCode.BadRequest ||
                error.ErrorCode == 40011);
    }

    public static bool IsSessionAlreadyClosed(this ApiResult<CloseShiftResponse> response)
    {
        // When Error is null the comparison is with null, which is not 40918, so a result without
        // an error returns false.
        return response.Error?.ErrorCode == 40918;
    }
}
