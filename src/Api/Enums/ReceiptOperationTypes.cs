/*
 * Receipt operation type strings covering income and expenditure, with a return variant of each,
 * written in upper-case snake case.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Enums
{
    internal static class ReceiptOperationTypes
    {
        public static string Income => "INCOME";

        public static string IncomeReturn => "INCOME_RETURN";

        public static string Expenditure => "EXPENDITURE";

        public static string ExpenditureReturn => "EXPENDITURE_RETURN";
    }
}
