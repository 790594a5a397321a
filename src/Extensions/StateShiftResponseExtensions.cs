/*
 * Maps a shift state response's open flag to an integer session status, which is never null
 * despite the nullable return type.
 */
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Extensions
{
    internal static class StateShiftResponseExtensions
    {
        public static int? GetSessionStatus(this StateShiftResponse response)
        {
            // 1 = session opened, 0 = session closed
            return response.ShiftOpened ? 1 : 0;
        }
    }
}
