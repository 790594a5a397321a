/*
 * Turns a fiscal service ReceiptResponse into receipt markup built from XElements named line,
 * center, left, split, pair, qrcode and doc. Two entry points share the same private helpers. One
 * returns a flat list of fiscal details framed by line elements; the other returns a full doc with
 * header, goods, totals, payments, taxes and fiscal requisites. Both validate first, so the fiscal
 * document number and fiscal mark are always present. Helpers append to a shared list in call
 * order, so the call order is the printed order, and empty values are dropped inside the helpers
 * rather than by callers.
 */
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services
{
    internal sealed class FiscalReceiptMarkupBuilder : IFiscalReceiptMarkupBuilder
    {
        /// <summary>
        /// Dates print as day.month.year with 24-hour time in invariant culture, so output does not
        /// depend on the terminal locale.
        /// </summary>
        private const string DateFormat = "dd.MM.yyyy HH:mm:ss";
        /// <summary>
        /// Sums always get two decimals, so 12.5 becomes "12.50". Quantities drop trailing zeros
        /// and keep at most three decimals, so 2.500 becomes "2.5" and 1 stays "1".
        /// </summary>
        private const string SumFormat = "0.00";
        private const string QuantityFormat = "0.###";
        /// <summary>
        /// Tax type codes are matched exactly and case-sensitively, after GetTaxLabel sanitizes and
        /// trims the type.
        /// </summary>
        private const string TaxTypeVat = "VAT";
        private const string TaxTypeSt = "ST";

        /// <summary>
        /// Returns the fiscal section opened and closed by a line element. The order is fixed:
        /// receipt name and cashier centered, then identifiers, shift, ticket and date, tax system
        /// and address, pay type, origin requisites, taxes, version, document number and mark, and
        /// the QR code.
        /// </summary>
        public IReadOnlyList<XElement> BuildFiscalBlock(ReceiptResponse receipt)
        {
            // Validation runs before any element is built, so an invalid receipt throws instead of
            // yielding partial markup.
            Validate(receipt);

            var elements = new List<XElement>
            {
                new XElement("line")
            };

            AddCentered(elements, receipt.ReceiptName);
            AddCentered(elements, receipt.Cashier);
            AddPair(elements, PluginResources.FiscalReceiptTin, receipt.CustomerTin);
            AddPair(elements, PluginResources.FiscalReceiptRegistrationNumber, receipt.RegistrationNumber);
            AddPair(elements, PluginResources.FiscalReceiptFmNumber, receipt.FmNumber);
            AddShiftTicketAndDate(elements, receipt);
            AddTaxSystemAndAddress(elements, receipt);
            AddPair(elements, PluginResources.FiscalReceiptPayType, receipt.PayType);
            AddOriginRequisites(elements, receipt);
            AddTaxes(elements, receipt);
            AddPair(elements, PluginResources.FiscalReceiptVersion, receipt.CashRegisterVersion);
            AddFiscalRequisites(elements, receipt);
            AddQrCode(elements, receipt);

            elements.Add(new XElement("line"));

            return elements;
        }

        /// <summary>
        /// Builds a complete receipt as a doc element. Unlike the block variant, it lists goods and
        /// payment totals and prints the date centered rather than as a pair. It also uses
        /// AddSeparator, so no doubled or leading line elements appear.
        /// </summary>
        public XElement BuildStandaloneReceipt(ReceiptResponse receipt)
        {
            Validate(receipt);

            var elements = new List<XElement>();

            AddCentered(elements, receipt.ReceiptName);

            // default(DateTime) is treated as no date, so the date line is omitted.
            if (receipt.Date != default(DateTime))
            {
                elements.Add(new XElement("center", receipt.Date.ToString(DateFormat, CultureInfo.InvariantCulture)));
            }

            AddCentered(elements, receipt.Cashier);
            AddPair(elements, PluginResources.FiscalReceiptTin, receipt.CustomerTin);

            // Free-text fields go through Sanitize here, while AddCentered and AddPair use
            // Normalize. The address line is dropped when the sanitized text is blank.
            var address = Sanitize(receipt.LocationOriginalAddress);
            if (!string.IsNullOrWhiteSpace(address))
            {
                elements.Add(new XElement("center", new XElement("split", address)));
            }

            AddSeparator(elements);

            // Zero or negative ticket and shift numbers are treated as absent.
            if (receipt.TicketNumber > 0)
            {
                AddPair(elements, PluginResources.FiscalReceiptTicketNumber,
                    receipt.TicketNumber.ToString(CultureInfo.InvariantCulture));
            }

            AddPair(elements, PluginResources.FiscalReceiptCashier, receipt.BraratroCashier);

            if (receipt.ShiftNumber > 0)
            {
                AddPair(elements, PluginResources.FiscalReceiptShiftNumber,
                    receipt.ShiftNumber.ToString(CultureInfo.InvariantCulture));
            }

            var taxSystem = Sanitize(receipt.TaxSystemName);
            if (!string.IsNullOrWhiteSpace(taxSystem))
            {
                elements.Add(new XElement("left",
                    new XElement("split",
                        PluginResources.FiscalReceiptTaxSystem + ": " + taxSystem)));
            }

            // Separators frame the goods. If no goods print, the second AddSeparator sees a line
            // as the last element and adds nothing.
            AddSeparator(elements);
            AddGoods(elements, receipt);
            AddSeparator(elements);

            AddTotalWithoutDiscounts(elements, receipt);
            AddPair(elements, PluginResources.FiscalReceiptTotal, FormatSum(receipt.TotalSum));
            AddPair(elements, PluginResources.FiscalReceiptPaySum, FormatSum(receipt.PaySum));

            // Each optional amount prints only when positive, so a cash-only receipt shows no
            // cashless or change line. Total and paid sum above always print, because FormatSum
            // never returns empty text.
            if (receipt.CashSum > 0m)
            {
                AddPair(elements, PluginResources.FiscalReceiptCashSum, FormatSum(receipt.CashSum));
            }

            if (receipt.CashlessSum > 0m)
            {
                AddPair(elements, PluginResources.FiscalReceiptCashlessSum, FormatSum(receipt.CashlessSum));
            }

            if (receipt.DeliverySum > 0m)
            {
                AddPair(elements, PluginResources.FiscalReceiptChangeSum, FormatSum(receipt.DeliverySum));
            }

            AddPair(elements, PluginResources.FiscalReceiptPayType, receipt.PayType);

            AddSeparator(elements);
            AddTaxes(elements, receipt);
            AddOriginRequisites(elements, receipt);

            AddPair(elements, PluginResources.FiscalReceiptVersion, receipt.CashRegisterVersion);
            AddPair(elements, PluginResources.FiscalReceiptRegistrationNumber, receipt.RegistrationNumber);
            AddPair(elements, PluginResources.FiscalReceiptFmNumber, receipt.FmNumber);
            AddFiscalRequisites(elements, receipt);
            AddQrCode(elements, receipt);

            AddSeparator(elements);

            return new XElement("doc", elements);
        }

        /// <summary>
        /// Takes a List rather than an ICollection because it reads the last element. It adds
        /// nothing to an empty list or after an existing line, so consecutive separators collapse
        /// into one.
        /// </summary>
        private static void AddSeparator(List<XElement> elements)
        {
            if (elements.Count == 0 || elements[elements.Count - 1].Name == "line")
            {
                return;
            }

            elements.Add(new XElement("line"));
        }

        private static void Validate(ReceiptResponse receipt)
        {
            if (receipt == null)
            {
                throw new ArgumentNullException(nameof(receipt));
            }

            // FdNumber must be positive, and FiscalMark must be non-empty after normalizing. Both
            // feed AddFiscalRequisites, which would otherwise print no mark.
            if (receipt.FdNumber <= 0)
            {
                throw new ArgumentException(
                    PluginResources.ErrorFiscalReceiptFdNumberMissing,
                    nameof(receipt));
            }

            if (string.IsNullOrEmpty(FiscalReceiptText.Normalize(receipt.FiscalMark)))
            {
                throw new ArgumentException(
                    PluginResources.ErrorFiscalReceiptFiscalMarkMissing,
                    nameof(receipt));
            }
        }

        private static void AddTotalWithoutDiscounts(ICollection<XElement> elements, ReceiptResponse receipt)
        {
            // Sums GoodBaseCost over non-null goods, and a null Goods list yields 0 through the
            // fallback. For base costs 120 and 80 the line shows "200.00"; a zero or negative
            // total prints nothing.
            var total = receipt.Goods?
                .Where(static g => g != null)
                .Sum(static g => g.GoodBaseCost) ?? 0m;

            if (total <= 0m)
            {
                return;
            }

            AddPair(elements, PluginResources.FiscalReceiptTotalWithoutDiscounts, FormatSum(total));
        }

        private static void AddShiftTicketAndDate(ICollection<XElement> elements, ReceiptResponse receipt)
        {
            if (receipt.ShiftNumber > 0)
            {
                AddPair(elements, PluginResources.FiscalReceiptShiftNumber,
                    receipt.ShiftNumber.ToString(CultureInfo.InvariantCulture));
            }

            if (receipt.TicketNumber > 0)
            {
                AddPair(elements, PluginResources.FiscalReceiptTicketNumber,
                    receipt.TicketNumber.ToString(CultureInfo.InvariantCulture));
            }

            if (receipt.Date != default(DateTime))
            {
                AddPair(elements, PluginResources.FiscalReceiptDate,
                    receipt.Date.ToString(DateFormat, CultureInfo.InvariantCulture));
            }
        }

        private static void AddTaxSystemAndAddress(ICollection<XElement> elements, ReceiptResponse receipt)
        {
            var taxSystem = Sanitize(receipt.TaxSystemName);
            if (!string.IsNullOrWhiteSpace(taxSystem))
            {
                elements.Add(new XElement("left",
                    new XElement("split",
                        PluginResources.FiscalReceiptTaxSystem + ": " + taxSystem)));
            }

            var address = Sanitize(receipt.LocationOriginalAddress);
            if (!string.IsNullOrWhiteSpace(address))
            {
                elements.Add(new XElement("left",
                    new XElement("split",
                        PluginResources.FiscalReceiptAddress + ": " + address)));
            }
        }

        private static void AddOriginRequisites(ICollection<XElement> elements, ReceiptResponse receipt)
        {
            // The is > 0 pattern is false for null as well as for non-positive values, so only a
            // positive origin number prints. The origin serial number is dropped by AddPair when
            // it is blank.
            if (receipt.OriginFdNumber is > 0)
            {
                AddPair(elements, PluginResources.FiscalReceiptOriginFdNumber,
                    receipt.OriginFdNumber.Value.ToString(CultureInfo.InvariantCulture));
            }

            AddPair(elements, PluginResources.FiscalReceiptOriginFmNumber,
                receipt.OriginFnSerialNumber);
        }

        private static void AddTaxes(ICollection<XElement> elements, ReceiptResponse receipt)
        {
            if (receipt.TaxRateData == null)
            {
                return;
            }

            // Null tax entries are skipped. A zero tax sum still prints as "0.00", because only
            // empty right-hand text is suppressed.
            foreach (var tax in receipt.TaxRateData)
            {
                if (tax == null)
                {
                    continue;
                }

                AddPair(elements, GetTaxLabel(tax), FormatSum(tax.Sum));
            }
        }

        private static void AddFiscalRequisites(ICollection<XElement> elements, ReceiptResponse receipt)
        {
            // Validate guarantees both values, so these two pairs are always present.
            AddPair(elements, PluginResources.FiscalReceiptFdNumber,
                receipt.FdNumber.ToString(CultureInfo.InvariantCulture));
            AddPair(elements, PluginResources.FiscalReceiptFiscalMark,
                receipt.FiscalMark);
        }

        private static void AddQrCode(ICollection<XElement> elements, ReceiptResponse receipt)
        {
            // The QR payload is the normalized link text itself, centered. Nothing is added when
            // the link normalizes to empty.
            var qrLink = FiscalReceiptText.Normalize(receipt.QrLink);
            if (string.IsNullOrEmpty(qrLink))
            {
                return;
            }

            elements.Add(new XElement("center",
                new XElement("qrcode", qrLink)));
        }

        private static void AddGoods(ICollection<XElement> elements, ReceiptResponse receipt)
        {
            if (receipt.Goods == null)
            {
                return;
            }

            foreach (var good in receipt.Goods)
            {
                if (good == null)
                {
                    continue;
                }

                // The name line is omitted when the sanitized, trimmed text is empty, but the
                // price line is still added for that good.
                var name = Sanitize(good.GoodName)?.Trim();
                if (!string.IsNullOrEmpty(name))
                {
                    elements.Add(new XElement("left",
                        new XElement("split", name)));
                }

                // The left side is price times quantity and the right side is the line cost as
                // returned, not recomputed. Price 150, quantity 2.5 and cost 375 give "150.00 x
                // 2.5" and "375.00".
                var quantity = good.GoodQuantity.ToString(QuantityFormat, CultureInfo.InvariantCulture);
                AddPair(elements, FormatSum(good.GoodPrice) + " x " + quantity, FormatSum(good.GoodCost));
            }
        }

        private static string FormatSum(decimal value)
        {
            return value.ToString(SumFormat, CultureInfo.InvariantCulture);
        }

        private static string GetTaxLabel(ReceiptResponseTaxRate tax)
        {
            var rate = tax.Rate.ToString(CultureInfo.InvariantCulture);
            var type = Sanitize(tax.Type)?.Trim();

            // VAT and ST use resource format strings with the rate as argument. A missing type
            // gives just "12%" for rate 12. Any other type is prefixed, so type "X" with rate 2
            // gives "X 2%", and lowercase "vat" also falls to this prefixed form.
            return type switch
            {
                TaxTypeVat => string.Format(
                    CultureInfo.InvariantCulture,
                    PluginResources.FiscalReceiptVatFormat,
                    rate),
                TaxTypeSt => string.Format(
                    CultureInfo.InvariantCulture,
                    PluginResources.FiscalReceiptStFormat,
                    rate),
                null or "" => rate + "%",
                _ => type + " " + rate + "%",
            };
        }

        private static void AddCentered(ICollection<XElement> elements, string text)
        {
            var value = FiscalReceiptText.Normalize(text);
            if (!string.IsNullOrEmpty(value))
            {
                elements.Add(new XElement("center",
                    new XElement("split", value)));
            }
        }

        private static void AddPair(ICollection<XElement> elements, string left, string right)
        {
            // Only the right-hand value is normalized and checked; the left label is used as
            // given. The whole pair is skipped when the value is empty.
            var value = FiscalReceiptText.Normalize(right);
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            elements.Add(new XElement("pair",
                new XAttribute("left", left),
                new XAttribute("right", value)));
        }

        private static string Sanitize(string value)
        {
            return FiscalReceiptText.Sanitize(value);
        }
    }
}
