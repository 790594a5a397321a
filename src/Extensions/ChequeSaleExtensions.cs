/*
 * Turns a cheque line's item category, measuring unit and VAT into the codes the fiscal service
 * expects. It falls back to defaults where it can and fails where it cannot.
 */
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Enums;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Extensions
{
    internal static class ChequeSaleExtensions
    {
        /// <summary>
        /// True whenever ItemCategory parses as any int, zero or negative included; null or text
        /// such as "food" gives false.
        /// </summary>
        public static bool HasValidItemCategory(this ChequeSale sale)
        {
            return int.TryParse(sale.ItemCategory, out _);
        }

        public static int GetCalcItemAttributeCode(this ChequeSale sale, int defaultCalcItemAttributeCode)
        {
            // For example, ItemCategory "4" yields 4, while null or "4a" yields the caller's
            // default.
            return int.TryParse(sale.ItemCategory, out var itemCategory)
                ? itemCategory
                : defaultCalcItemAttributeCode;
        }

        public static string GetMeasure(this ChequeSale sale, ILog log)
        {
            var measureCode = sale.MeasuringUnit?.Code;
            switch (measureCode)
            {
                case "796":
                    return MeasuringUnitCodes.Piece;
                case "166":
                    return MeasuringUnitCodes.Kg;
                case "112":
                    return MeasuringUnitCodes.Litre;
                // This branch also covers a missing unit: a null MeasuringUnit gives a null code,
                // which is logged here before falling back to piece.
                default:
                    log.Warn($"Unknown measuring unit code '{measureCode}' for sale '{sale.Name}', using PIECE instead");
                    return MeasuringUnitCodes.Piece;
            }
        }

        /// <summary>
        /// Untaxed lines always get VAT_0, whatever Vat holds. Taxed lines must carry exactly 0 or
        /// 12; 12.00m also matches, because decimal equality ignores scale. Any other rate, such as
        /// 20, throws a DeviceException naming it.
        /// </summary>
        public static string GetVatRate(this ChequeSale sale)
        {
            if (sale.IsTaxable)
            {
                switch (sale.Vat)
                {
                    case 0m:
                        return VatTypes.Vat0;
                    case 12m:
                        return VatTypes.Vat12;
                }
            }
            else
            {
                return VatTypes.Vat0;
            }

            throw new DeviceException(string.Format(PluginResources.UnsupportedVat, sale.Vat));
        }
    }
}
