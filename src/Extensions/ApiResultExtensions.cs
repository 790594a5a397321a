/*
 * Recognizes shift API results that come back as failures but describe a known state rather than a
 * fault.
 */
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Extensions;

internal static class ApiResultExtensions
{
    public static bool IsShiftAlreadyOpened(this ApiResult<OpenShiftResponse> response)
    {
        // Only a failed result whose Error carries the already-opened code qualifies; any other
        // HTTP 400 stays an error.
        return response is { IsSuccess: false, Error: { } error } &&
               error.ErrorCode == ApiErrors.ShiftAlreadyOpened;
    }

    public static bool IsSessionAlreadyClosed(this ApiResult<CloseShiftResponse> response)
    {
        // When Error is null the comparison is with null, which is not that code, so a result
        // without an error returns false.
        return response.Error?.ErrorCode == ApiErrors.ShiftNotOpened;
    }
}
