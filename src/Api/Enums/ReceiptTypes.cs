/*
 * Receipt type strings for deposit, withdrawal and close-shift records; the first two repeat the
 * CashReceiptTypes values.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Enums
{
    internal static class ReceiptTypes
    {
        public static string Deposit => "DEPOSIT";

        public static string Withdraw => "WITHDRAW";

        public static string CloseShift => "CLOSE_SHIFT";
    }
}
