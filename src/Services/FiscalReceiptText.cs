/*
 * Cleans receipt text so it can sit inside XML markup. Sanitize drops each UTF-16 unit that XML
 * 1.0 rejects and keeps valid surrogate pairs whole. Normalize runs Sanitize and then trims the
 * result.
 */
using System;
using System.Text;
using System.Xml;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services
{
    /// <summary>
    /// Защита текстовых полей чека (qrLink/fiscalMark) от XML-невалидных символов.
    /// </summary>
    internal static class FiscalReceiptText
    {
        public static string Normalize(string value)
        {
            return Sanitize(value)?.Trim();
        }

        /// <summary>
        /// Возвращает строку без символов, недопустимых по правилам XML 1.0
        /// (нулевые байты, управляющие символы, непарные суррогаты).
        /// </summary>
        public static string Sanitize(string value)
        {
            // Null and empty input come back unchanged, so Normalize returns null for null.
            if (string.IsNullOrEmpty(value))
                return value;

            var sb = new StringBuilder(value.Length);
            for (var i = 0; i < value.Length; i++)
            {
                var c = value[i];
                if (XmlConvert.IsXmlChar(c))
                {
                    sb.Append(c);
                    continue;
                }

                // допустимая суррогатная пара (кодовая точка вне BMP) остаётся целой
                if (i + 1 < value.Length && XmlConvert.IsXmlSurrogatePair(value[i + 1], c))
                {
                    // IsXmlSurrogatePair takes the low unit first, so value[i + 1] is the low half
                    // and c the high half. The i++ skips the low half that was just appended. A
                    // lone surrogate or any other invalid unit falls through and is dropped.
                    sb.Append(c).Append(value[i + 1]);
                    i++;
                }
            }

            return sb.ToString();
        }
    }
}
