/*
 * Pulls the fd_number and fn_number query parameters out of a fiscal receipt QR code's text. Any
 * missing or bad value throws the same read-failed DeviceException.
 */
using System.Text.RegularExpressions;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Extensions
{
    internal static class QrCodeExtensions
    {
        /// <summary>
        /// Each pattern takes the first occurrence after ? or &amp;. fd_number accepts digits only,
        /// while fn_number runs up to the next &amp; and is not URL-decoded.
        /// </summary>
        private static readonly Regex FdNumberRegex = new Regex(@"[?&]fd_number=(\d+)", RegexOptions.Compiled);
        private static readonly Regex FnNumberRegex = new Regex(@"[?&]fn_number=([^&]+)", RegexOptions.Compiled);
        
        public static (int FdNumber, string FmNumber) ParseFiscalQrCode(this string qrContent)
        {
            if (string.IsNullOrWhiteSpace(qrContent))
            {
                throw new DeviceException(PluginResources.ErrorQrCodeReadFailed);
            }

            var fdNumberMatch = FdNumberRegex.Match(qrContent);
            var fnNumberMatch = FnNumberRegex.Match(qrContent);

            // For "...?fd_number=0042&fn_number=AB1" the method returns (42, "AB1"). An fd_number
            // of 0, or digits too large for an int, fail at this check.
            if (!fdNumberMatch.Success || !int.TryParse(fdNumberMatch.Groups[1].Value, out var fdNumber) || fdNumber <= 0)
            {
                throw new DeviceException(PluginResources.ErrorQrCodeReadFailed);
            }

            if (!fnNumberMatch.Success || string.IsNullOrWhiteSpace(fnNumberMatch.Groups[1].Value))
            {
                throw new DeviceException(PluginResources.ErrorQrCodeReadFailed);
            }

            return (fdNumber, fnNumberMatch.Groups[1].Value);
        }
    }
}
