/*
 * Maps numeric calculation item attribute codes to display names: 0 and 1 get the localized
 * product and service names, and any other code is shown as its number.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Enums
{
    using Resources;

    internal static class CalcItemAttributeCodes
    {
        /// <summary>
        /// String forms of the same two codes, beside the int constants that GetName switches on.
        /// </summary>
        public const string Product = "0";
        public const string Service = "1";

        public const int ProductCode = 0;
        public const int ServiceCode = 1;

        public static string GetName(int code)
        {
            switch (code)
            {
                case ProductCode: 
                    return PluginResources.CalcItemAttributeProduct;

                case ServiceCode: 
                    return PluginResources.CalcItemAttributeService;

                default: 
                    return code.ToString();
            }
        }
    }
}
