/*
 * Prints a fiscal receipt for one sale. The host receipt template is asked to render the cheque
 * with the fiscal block placed ahead of the existing after-cheque text. The result is printed
 * alone only when it is non-empty and contains a pair whose right value equals the normalized
 * fiscal mark. Otherwise any non-empty template output is printed, followed by a standalone
 * receipt built only from the fiscal response. Every exception is caught and logged, so Print
 * never throws to its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services
{
    /// <summary>
    /// Печатает фискальный блок в чеке, формируемом Front-API.
    /// </summary>
    /// <remarks>
    /// Фискальный блок добавляется в текст после чека (<see cref="BillTask.TextAfterCheque"/>).
    /// Если шаблон вернул пустой документ или не вывел фискальный блок, печатается отдельный фискальный чек.
    /// </remarks>
    internal sealed class ReceiptPrintingService : IReceiptPrintingService
    {
        /// <summary>
        /// The root element name that IsEmptyReceipt treats as "no document", whatever the
        /// element's content.
        /// </summary>
        internal const string NoDocTag = "nodoc";

        private readonly IFiscalReceiptMarkupBuilder fiscalMarkupBuilder;

        public ReceiptPrintingService(IFiscalReceiptMarkupBuilder fiscalMarkupBuilder)
        {
            this.fiscalMarkupBuilder = fiscalMarkupBuilder ?? throw new ArgumentNullException(nameof(fiscalMarkupBuilder));
        }

        public void Print(Guid deviceId, ChequeTask chequeTask, ReceiptResponse receipt, IOperationService operationService, ILog logger)
        {
            try
            {
                // The null check sits inside the try, so a null receipt is only logged as an
                // error.
                if (receipt == null)
                    throw new ArgumentNullException(nameof(receipt));

                logger.Info($"Print receipt FD {receipt.FdNumber} (ticket {receipt.TicketNumber}, shift {receipt.ShiftNumber}) on cash register {deviceId}.");

                var cashRegisterInfo = operationService.GetCashRegisterInfoById(deviceId);
                if (cashRegisterInfo == null)
                {
                    logger.Warn($"Receipt FD {receipt.FdNumber}: CashRegisterInfo not found, receipt printing skipped.");
                    return;
                }

                var fiscalElements = fiscalMarkupBuilder.BuildFiscalBlock(receipt);
                // The emptiness check on the QR link only produces a warning; the fiscal block is
                // built either way.
                if (string.IsNullOrEmpty(FiscalReceiptText.Normalize(receipt.QrLink)))
                    logger.Warn($"Receipt FD {receipt.FdNumber}: qrLink is empty, QR code will not be printed.");

                var receiptMarkup = TryGetReceiptMarkup(chequeTask, fiscalElements, cashRegisterInfo, operationService, logger);
                if (receiptMarkup?.Markup != null && !IsEmptyReceipt(receiptMarkup.Markup))
                {
                    if (ContainsFiscalBlock(receiptMarkup.Markup, receipt))
                    {
                        operationService.PrintReceiptCheque(deviceId, receiptMarkup);
                        logger.Info($"Receipt FD {receipt.FdNumber}: receipt with fiscal block sent to the receipt printer.");
                        return;
                    }

                    // Шаблон чека не выводит фискальный блок из TextAfterCheque.
                    logger.Warn($"Receipt FD {receipt.FdNumber}: receipt template does not render AfterCheque, fiscal receipt will be printed as a separate document.");
                    // Output that lacks the fiscal mark is still printed, and a failure there is
                    // only logged. The standalone fiscal receipt is then printed after it.
                    TryPrint(deviceId, receiptMarkup, operationService, logger);
                }
                else
                {
                    logger.Warn($"Receipt FD {receipt.FdNumber}: receipt template returned an empty document, fiscal receipt will be printed as a separate document.");
                }

                // Reached when the template output was null, empty or lacked the fiscal block.
                var standaloneReceipt = new Document { Markup = fiscalMarkupBuilder.BuildStandaloneReceipt(receipt) };
                operationService.PrintReceiptCheque(deviceId, standaloneReceipt);
                logger.Info($"Receipt FD {receipt.FdNumber}: standalone fiscal receipt sent to the receipt printer.");
            }
            catch (Exception ex)
            {
                logger.Error($"Receipt printing failed: {ex.Message}", ex);
            }
        }

        private static Document TryGetReceiptMarkup(
            ChequeTask chequeTask,
            IReadOnlyList<XElement> fiscalElements,
            ICashRegisterInfo cashRegisterInfo,
            IOperationService operationService,
            ILog logger)
        {
            try
            {
                // A missing before or after text becomes an empty sequence instead of null.
                var textBefore = chequeTask.TextBeforeCheque?.Markup?.Elements() ?? Enumerable.Empty<XElement>();
                var textAfter = chequeTask.TextAfterCheque?.Markup?.Elements() ?? Enumerable.Empty<XElement>();
                var extensions = new CashRegisterChequeExtensions(
                    textBefore,
                    fiscalElements.Select(e => new XElement(e)).Concat(textAfter),
                    chequeTask.OrderId,
                    chequeTask.OrderNumber);

                return operationService.GetReceiptMarkup(chequeTask, extensions, cashRegisterInfo);
            }
            catch (Exception ex)
            {
                // Returning null makes Print skip the template output and print only the
                // standalone receipt.
                logger.Error($"Receipt markup failed: {ex.Message}", ex);
                return null;
            }
        }

        private static void TryPrint(
            Guid deviceId,
            Document document,
            IOperationService operationService,
            ILog logger)
        {
            try
            {
                operationService.PrintReceiptCheque(deviceId, document);
            }
            catch (Exception ex)
            {
                logger.Error($"Receipt printing failed: {ex.Message}", ex);
            }
        }

        private static bool IsEmptyReceipt(XElement markup)
        {
            // && binds tighter than ||. A root named nodoc is always empty; any other root is
            // empty only with no child elements and whitespace-only text. For example, an empty
            // document element counts as empty.
            return markup.Name.LocalName == NoDocTag || !markup.HasElements && string.IsNullOrWhiteSpace(markup.Value);
        }

        private static bool ContainsFiscalBlock(XElement markup, ReceiptResponse receipt)
        {
            var fiscalMark = FiscalReceiptText.Normalize(receipt.FiscalMark);

            // The search includes the root itself. The right attribute must equal the trimmed,
            // sanitized fiscal mark exactly.
            return markup.DescendantsAndSelf().Any(e =>
                e.Name.LocalName == "pair" && e.Attribute("right")?.Value == fiscalMark);
        }
    }
}
