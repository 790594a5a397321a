/*
 * String values for cash deposit and withdrawal operations.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Enums
{
    internal static class CashReceiptTypes
    {
        public static string Deposit => "DEPOSIT";

        public static string Withdraw => "WITHDRAW";
    }
}
