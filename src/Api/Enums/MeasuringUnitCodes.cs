/*
 * Unit code strings for piece, kilogram and litre; the litre value is spelled LITER.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Enums
{
    internal static class MeasuringUnitCodes
    {
        public static string Piece => "PIECE";

        public static string Kg => "KG";

        public static string Litre => "LITER";
    }
}
