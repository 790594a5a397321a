/*
 * String codes for the two VAT types, VAT_0 and VAT_12.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Enums
{
    internal static class VatTypes
    {
        public const string Vat0 = "VAT_0";
        public const string Vat12 = "VAT_12";
    }
}
