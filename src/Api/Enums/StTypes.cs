/*
 * String codes for the ST tax types, each named by its numeric suffix.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Enums
{
    internal static class StTypes
    {
        public const string St0 = "ST_0";
        public const string St1 = "ST_1";
        public const string St2 = "ST_2";
        public const string St3 = "ST_3";
        public const string St5 = "ST_5";
    }
}
