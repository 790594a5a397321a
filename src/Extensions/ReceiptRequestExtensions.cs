/*
 * Turns a cheque task into a fiscal receipt request. Each sale becomes a receipt position, then
 * the prepayment is spread over the positions by scaling their costs. Prices are re-derived from
 * costs, and any kopek gap against the expected total is pushed onto donor positions, which may
 * then be split in two or collapsed to quantity 1 so that price times quantity equals cost. The
 * positions list is changed in place and the same list goes into the request, so lines inserted by
 * splitting appear on the receipt. For refunds the origin FD comes from the order's last fiscal
 * cheque number, or for prepayment refunds from the referenced fiscal document, with a cashier
 * dialog when neither yields a number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Documents;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.View;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Enums;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Extensions
{
    /// <summary>
    /// Builds a receipt request from a cheque task. On a refund without prepayment the original fiscal
    /// document number is taken from the last of the order's FiscalChequeNumbers, and the FM number
    /// from the fiscal module number. On a prepayment refund, when the original fiscal document
    /// reference is available, the original FD/FM requisites are read from the source document.
    /// Otherwise user input is required.
    /// </summary>
    internal static class ReceiptRequestExtensions
    {
        public static ReceiptRequest ToReceiptRequest(
            this ChequeTask chequeTask,
            IApiClient apiClient,
            int defaultCalcItemAttributeCode,
            IViewManager viewManager,
            IOperationService operationService,
            RuntimeState runtimeState,
            ILog log)
        {
            // Equality is allowed: a fully prepaid bill gives a zero total and a multiplier of 0
            // in ApplyPrepaymentDiscount. A larger prepayment is logged and rejected before any
            // position is built.
            decimal chequeResultSum = chequeTask.ResultSum;
            if (chequeTask.PrepaymentSum > chequeResultSum)
            {
                log.Error(string.Format(
                    "Prepayment sum {0:F2} exceeds total sum {1:F2}.",
                    chequeTask.PrepaymentSum,
                    chequeResultSum));
                throw new DeviceException(
                    PluginResources.ErrorPrepaymentExceedsTotalCost);
            }

            decimal cashPayment = chequeTask.CashPayment;
            // Sums every card payment; with no card payments this is 0.
            decimal cardPayment = chequeTask.CardPayments.Sum(x => x.Sum);

            var positions = chequeTask.Sales
                .Select(s => ToReceiptPosition(s, apiClient, defaultCalcItemAttributeCode, log))
                .ToList();

            // Runs even with no prepayment, because re-deriving prices from costs can itself
            // create kopek gaps. Example: prepayment 0, one sale of 3 × 3.33 with Sum 10.00; the
            // multiplier is 1, Price becomes 3.33 and Cost 9.99, the 0.01 gap is added back to
            // make Cost 10.00, and the line is split into 2 × 3.33 and 1 × 3.34.
            ApplyPrepaymentDiscount(chequeResultSum, chequeTask.PrepaymentSum, positions, log);

            // The discount step gets the full sum because it computes its own multiplier and
            // expected total; from here on the total is what is still to be paid.
            chequeResultSum -= chequeTask.PrepaymentSum;

            // Change is the amount by which cash plus card exceeds the remaining total, never
            // below 0; e.g. a total of 450 paid with 500 cash gives change 50 and a cash sum of
            // 450.
            decimal deliverySum = Math.Max(0, (cashPayment + cardPayment) - chequeResultSum);
            decimal cashSum = cashPayment - deliverySum;

            // TotalSum is the same amount ApplyPrepaymentDiscount aimed the positions at.
            var request = new ReceiptRequest
            {
                OperationType = ReceiptOperationTypes.Income,
                PaySum = cashPayment + cardPayment,
                DeliverySum = deliverySum,
                TotalSum = chequeResultSum,
                TotalCashSum = cashSum,
                TotalCashlessSum = cardPayment,
                Positions = positions
            };

            // A refund keeps the same positions and sums; it only switches the operation type and
            // adds the origin references.
            if (chequeTask.IsRefund)
            {
                FillRefund(request, chequeTask, viewManager, operationService, runtimeState, log);
            }

            return request;
        }

        internal static void ApplyPrepaymentDiscount(
            decimal chequeResultSum,
            decimal prepaymentSum,
            List<ReceiptPosition> positions,
            ILog log)
        {
            // With no positions there is nothing to scale, and the later donor search could find
            // no donor.
            if (positions.Count == 0)
            {
                return;
            }

            log.InfoFormat(
                "ApplyPrepaymentDiscount: chequeResultSum={0:F2}, prepaymentSum={1:F2}, " +
                "positions={2}",
                chequeResultSum,
                prepaymentSum,
                positions.Count);

            for (int i = 0; i < positions.Count; i++)
            {
                ReceiptPosition p = positions[i];
                log.InfoFormat(
                    "  Input Position[{0}]: Name=\"{1}\", Price={2:F2}, Qty={3}, Cost={4:F2}, IsIntQty={5}",
                    i, p.Name, p.Price, p.Quantity, p.Cost, IsIntegerQuantity(p.Quantity));
            }

            // ---- Step 1: Discount multiplier (ValueOrDefault-style, denominator = full sum) ----
            decimal multiplier = chequeResultSum == 0 ? 0m
                : 1m - prepaymentSum / chequeResultSum;

            log.InfoFormat(
                "Step 1 — Discount multiplier={0:F6} ({1:F2}%, prepayment={2} / chequeResultSum={3})",
                multiplier,
                chequeResultSum == 0 ? 0m : (prepaymentSum / chequeResultSum) * 100m,
                prepaymentSum,
                chequeResultSum);

            // Snapshot original costs for drain detection and donor skipping.
            var originalCosts = positions.Select(p => p.Cost).ToArray();

            // Step 1: Scale Cost by multiplier only (Price stays unchanged).
            for (int i = 0; i < positions.Count; i++)
            {
                ReceiptPosition p = positions[i];
                decimal oldCost = p.Cost;
                // Only Cost is scaled here. With 300 due and 100 prepaid the multiplier is
                // 0.666667, so three 100.00 lines become 66.67 each, summing to 200.01 against an
                // expected 200.00. A zero cheque sum gives a multiplier of 0 and zeroes every
                // cost.
                p.Cost = Decimal.Round(p.Cost * multiplier, 2, MidpointRounding.AwayFromZero);
                log.InfoFormat(
                    "  Step 1 — Position[{0}] \"{1}\": Cost {2:F2} → {3:F2} (×{4:F6})",
                    i, p.Name, oldCost, p.Cost, multiplier);
            }

            // ---- Step 2: Recalculate Price from Cost, rescale with fractional handling ----
            decimal expectedTotal = chequeResultSum - prepaymentSum;
            // Running sum of the re-derived costs, compared with the expected total to measure the
            // rounding gap.
            decimal actualTotal = 0m;

            log.InfoFormat(
                "Step 2 — Recalculate Price & Cost, expectedTotal={0:F2}",
                expectedTotal);

            for (int i = 0; i < positions.Count; i++)
            {
                ReceiptPosition p = positions[i];
                // Lines with zero or negative quantity keep their price, which avoids dividing by
                // zero, but their cost still counts toward the total; the donor search never picks
                // them either.
                if (p.Quantity <= 0m)
                {
                    actualTotal += p.Cost;
                    continue;
                }

                decimal oldPrice = p.Price;
                // Price is re-derived from the scaled cost, and cost is then re-derived from price
                // times quantity so the two agree on the receipt.
                p.Price = Decimal.Round(p.Cost / p.Quantity, 2, MidpointRounding.AwayFromZero);

                decimal product = p.Price * p.Quantity;
                // Check if Price × Quantity would produce a non-representable Cost (>2 decimals).
                // For fractional quantities, rounding product re-introduces the original discrepancy.
                if (!IsIntegerQuantity(p.Quantity) && Math.Round(product, 2) != product)
                {
                    log.InfoFormat(
                        "  Step 2 — Position[{0}] \"{1}\": fractional collapse needed (Qty={2}, Price×Qty={3:F6} has >2 decimals)",
                        i, p.Name, p.Quantity, product);
                    // No two-decimal cost matches here, e.g. 0.333 × 3.00 = 0.999. The line
                    // becomes quantity 1 priced at its current scaled cost, which is kept
                    // unchanged.
                    CollapseFractionalPosition(p, log);
                }
                else
                {
                    // The rounded product replaces the scaled cost and can drift from it by a few
                    // kopeks; e.g. 3 × 3.33 turns 10.00 into 9.99.
                    p.Cost = Decimal.Round(product, 2, MidpointRounding.AwayFromZero);
                }

                log.InfoFormat(
                    "  Step 2 — Position[{0}] \"{1}\": Price {2:F2} → {3:F2}, Cost={4:F2}",
                    i, p.Name, oldPrice, p.Price, p.Cost);
                actualTotal += p.Cost;
            }

            log.InfoFormat(
                "  Step 2 — actualTotal={0:F2}, expectedTotal={1:F2}, diff={2:F2}",
                actualTotal, expectedTotal, expectedTotal - actualTotal);

            // If no rounding discrepancy, exit early (regardless of drained positions).
            if (actualTotal == expectedTotal)
            {
                log.InfoFormat("Step 3 — Totals match, early exit.");
                // After step 2 every positive-quantity line already has price times quantity equal
                // to cost, so a matching total needs no donor or split.
                return;
            }

            // The difference caused by rounding during discount calculation.
            decimal discrepancy = expectedTotal - actualTotal;

            // The discrepancy is nonzero here, which guarantees the correction loop below runs at
            // least once; in the three-line example it is −0.01.
            log.InfoFormat("Step 4 — Applying correction={0:F2} via donors.", discrepancy);

            // Apply the correction: add when discrepancy is positive, subtract when negative.
            ReceiptPosition? splitTarget = ApplyCorrectionAndGetSplitTarget(
                positions, originalCosts, discrepancy, log);

            // When no eligible donor remains, the positions stay as they are and the gap is only
            // logged.
            if (splitTarget == null)
            {
                log.WarnFormat(
                    "Step 4 — ApplyCorrectionAndGetSplitTarget returned null, cannot fix discrepancy of {0:F2}",
                    discrepancy);
                return;
            }

            if (splitTarget.Quantity <= 0m)
            {
                log.InfoFormat(
                    "Step 4 — Split target \"{0}\" has Quantity={1} ≤ 0, skipping split.",
                    splitTarget.Name, splitTarget.Quantity);
                return;
            }

            log.InfoFormat(
                "Step 4 — Split target: \"{0}\", Cost={1:F2}, Qty={2}, Price={3:F2}",
                splitTarget.Name, splitTarget.Cost, splitTarget.Quantity, splitTarget.Price);

            // Recalculate the target's price, then check price × quantity reproducibility.
            decimal oldTargetPrice = splitTarget.Price;
            // The donor's cost changed by the correction, so its price is re-derived. In the
            // three-line example the last line drops to 66.66, its price becomes 66.66, and the
            // check below passes with no split.
            splitTarget.Price = Decimal.Round(
                splitTarget.Cost / splitTarget.Quantity, 2, MidpointRounding.AwayFromZero);
            log.InfoFormat(
                "Step 5 — Target Price recalc: {0:F2} → {1:F2}",
                oldTargetPrice, splitTarget.Price);

            decimal reproduced = splitTarget.Price * splitTarget.Quantity;
            log.InfoFormat(
                "Step 6 — Price×Qty check: {0:F6} == Cost {1:F2} ? {2}",
                reproduced, splitTarget.Cost, reproduced == splitTarget.Cost);

            // Exact decimal equality; when it holds, the corrected line needs no splitting.
            if (reproduced == splitTarget.Cost)
            {
                return;
            }

            if (IsIntegerQuantity(splitTarget.Quantity))
            {
                log.InfoFormat(
                    "Step 7 — Integer quantity ({0}), splitting by kopeks.",
                    splitTarget.Quantity);
                // A whole-unit count lets the cost be split into two lines whose kopeks add up
                // exactly, as in the 3 × 3.33 case that becomes 2 × 3.33 and 1 × 3.34.
                SplitByKopeks(splitTarget, positions, log);
            }
            else
            {
                log.InfoFormat(
                    "Step 7 — Fractional quantity ({0}), collapsing to Qty=1.",
                    splitTarget.Quantity);
                // A fractional quantity has no exact kopek split, so the whole line becomes one
                // unit priced at its corrected cost.
                CollapseFractionalPosition(splitTarget, log);
            }
        }

        /// <summary>
        /// Distributes <paramref name="correction"/> across donor positions via linear search
        /// (last → first). Adds when positive, subtracts when negative.
        /// Donors whose original cost was zero are skipped and never receive correction.
        /// Returns the last donor that received correction, used as the split candidate.
        /// </summary>
        private static ReceiptPosition? ApplyCorrectionAndGetSplitTarget(
            List<ReceiptPosition> positions,
            decimal[] originalCosts,
            decimal correction,
            ILog log)
        {
            // The flag is true when the correction is positive. The whole amount then goes to one
            // donor, and the same flag lets the donor search accept lines whose current cost is
            // zero.
            bool isPositive = correction > 0;
            // Marks donors whose cost reached zero during deduction so the search never returns
            // them again.
            var drained = new bool[positions.Count];
            ReceiptPosition? lastDonor = null;

            log.InfoFormat(
                "  ApplyCorrection: sign={0}, initialCorrection={1:F2}, positionsCount={2}",
                isPositive ? "positive" : "negative",
                correction,
                positions.Count);

            int donorStep = 0;
            // A positive correction ends the loop after one donor; a negative one is deducted
            // donor by donor, each giving up at most its whole cost. Example: −0.05 against a last
            // line costing 0.03 drains it to 0, and the remaining 0.02 comes from the next
            // eligible line.
            while (correction != 0)
            {
                donorStep++;
                int donorIdx = FindDonorPosition(positions, originalCosts, drained, isPositive);
                if (donorIdx < 0)
                {
                    log.WarnFormat(
                        "  ApplyCorrection iteration {0}: no donor found, remaining correction={1:F2}",
                        donorStep, correction);
                    // Null tells the caller the gap could not be absorbed; deductions already made
                    // stay applied.
                    return null;
                }

                ReceiptPosition donor = positions[donorIdx];

                if (isPositive)
                {
                    log.InfoFormat(
                        "  ApplyCorrection iteration {0}: donor[{1}] \"{2}\", Cost {3:F2} → {4:F2}",
                        donorStep, donorIdx, donor.Name, donor.Cost, donor.Cost + correction);
                    donor.Cost += correction;
                    correction = 0;
                }
                else
                {
                    decimal deduct = Math.Min(donor.Cost, -correction);
                    log.InfoFormat(
                        "  ApplyCorrection iteration {0}: donor[{1}] \"{2}\", Cost {3:F2} → {4:F2} (deduct={5:F2})",
                        donorStep, donorIdx, donor.Name, donor.Cost, donor.Cost - deduct, deduct);
                    donor.Cost -= deduct;
                    correction += deduct;

                    if (donor.Cost == 0)
                    {
                        log.InfoFormat(
                            "    ApplyCorrection: donor[{0}] drained (Cost=0), marking as drained.",
                            donorIdx);
                        // A drained line gets price 0 so that price times quantity still equals
                        // its zero cost.
                        donor.Price = 0;
                        drained[donorIdx] = true;
                    }
                }

                // The donor touched last is the split candidate because its cost changed last and
                // may no longer equal price times quantity.
                lastDonor = donor;
            }

            // lastDonor is set here because the caller only passes a nonzero correction, so the
            // loop body ran at least once.
            int finalDonorIdx = positions.IndexOf(lastDonor!);
            log.InfoFormat(
                "  ApplyCorrection done: lastDonor=[{0}] \"{1}\", final Cost={2:F2}",
                finalDonorIdx,
                lastDonor!.Name,
                lastDonor.Cost);
            return lastDonor;
        }

        /// <summary>
        /// Finds a position to split: prioritizes integer quantity (so SplitByKopeks can produce
        /// exact integer splits of kopeks), falls back to fractional quantity (CollapseFractionalPosition
        /// will convert it). Skips drained positions (Cost=0 after expansion).
        /// </summary>
        /// <returns>Index of the suitable donor, or -1 if none found.</returns>
        private static int FindDonorPosition(
            List<ReceiptPosition> positions,
            decimal[] originalCosts,
            bool[] drained,
            bool allowZeroCost)
        {
            // Holds the highest-index fractional candidate, used only when no integer-quantity
            // candidate exists.
            int? fractionalFallback = null;

            for (int i = positions.Count - 1; i >= 0; i--)
            {
                ReceiptPosition p = positions[i];
                // Non-positive quantities cannot be priced or split, so they are never donors.
                if (p.Quantity <= 0)
                {
                    continue;
                }

                // Lines that were free before scaling, or were drained in this pass, never receive
                // correction.
                if (originalCosts[i] == 0 || drained[i])
                {
                    continue;
                }

                // When deducting, a line already at zero cost has nothing to give; when adding,
                // such a line may still receive the amount.
                if (!allowZeroCost && p.Cost == 0)
                {
                    continue;
                }

                if (IsIntegerQuantity(p.Quantity))
                {
                    // Because the scan runs from the end, the last eligible whole-unit line wins.
                    // For lines [1 × A, 0.5 × B, 2 × C] C is chosen; for [1 × A, 0.5 × B] A is
                    // chosen, since a whole-unit line beats a fractional one even when it comes
                    // earlier.
                    return i; // integer quantity — SplitByKopeks can split it
                }

                fractionalFallback ??= i; // keep first (closest) fractional
            }

            // No integer-quantity donor found — use fractional fallback.
            return fractionalFallback ?? -1;
        }

        /// <summary>
        /// Uses the decimal remainder, so 2.000 counts as whole and 2.5 does not.
        /// </summary>
        private static bool IsIntegerQuantity(decimal qty) => qty % 1 == 0;

        /// <summary>
        /// Splits an integer-quantity position into two line items so that the kopek-level total cost
        /// exactly matches the original. Inserts the second line item right after the target position.
        /// </summary>
        private static void SplitByKopeks(
            ReceiptPosition target,
            List<ReceiptPosition> positions,
            ILog log)
        {
            int targetIdx = positions.IndexOf(target);
            // The quantity is whole on this path, so the cast drops nothing.
            long count = (long)target.Quantity;

            // Split into base unit + remainder to match total cost at kopek level.
            long totalKop = (long)Math.Round(target.Cost * 100m, 0, MidpointRounding.AwayFromZero);
            // Integer division floors the kopeks per unit, and the remainder goes to the extra
            // line. Example: cost 10.00 over 3 units is 1000 kopeks, or 333 per unit, so the
            // target keeps 2 × 3.33 = 6.66 and the extra line gets 3.34.
            long kopPerItem = totalKop / count;

            // Price = kopPerItem / 100.
            decimal basePrice = kopPerItem / 100m;
            decimal baseItemCost = Math.Round(basePrice * (count - 1), 2, MidpointRounding.AwayFromZero);
            decimal extraItemCost = target.Cost - baseItemCost;

            log.InfoFormat(
                "Split: {0} × {1} + 1 × {2} = {3}",
                count - 1,
                basePrice,
                extraItemCost,
                target.Cost);

            // The target keeps count − 1 units at the base price, so its price times quantity
            // equals its new cost exactly.
            target.Price = basePrice;
            target.Quantity = count - 1;
            target.Cost = baseItemCost;

            // Insert extra item as its own position.
            positions.Insert(targetIdx + 1, new ReceiptPosition
            {
                CalcItemAttributeCode = target.CalcItemAttributeCode,
                Sgtin = target.Sgtin,
                Name = target.Name,
                Price = Math.Round(extraItemCost, 2, MidpointRounding.AwayFromZero),
                Quantity = 1,
                Cost = extraItemCost,
                Measure = target.Measure,
                Vat = target.Vat,
                St = target.St
            });
        }

        /// <summary>
        /// Collapses a fractional-quantity position to integer quantity 1 with a unit-suffixed name.
        /// </summary>
        private static void CollapseFractionalPosition(ReceiptPosition position, ILog log)
        {
            // Falls back to a resource unit name when the sale had no measuring unit.
            string unitName = position.OriginalMeasureName ?? PluginResources.DefaultMeasureUnitName;
            string originalName = position.Name;
            decimal originalQty = position.Quantity;
            decimal originalPrice = position.Price;
            decimal originalCost = position.Cost;

            // Keeps the real quantity visible in the name, formatted with three decimals in the
            // current culture; e.g. 0.75 with unit name kg appends " 0.750 kg." where the culture
            // uses a period.
            position.Name = position.Name + " " + position.Quantity.ToString("f3", System.Globalization.CultureInfo.CurrentCulture) + " " + unitName + ".";
            position.Quantity = 1;
            // Cost is left untouched, so setting price equal to cost keeps price times quantity
            // equal to cost at quantity 1.
            position.Price = position.Cost;

            log.InfoFormat(
                "    CollapseFractional: \"{0}\" Qty={1} Price={2:F2} Cost={3:F2} → \"{4}\" Qty=1 Price={5:F2}",
                originalName, originalQty, originalPrice, originalCost,
                position.Name, position.Price);
        }

        private static void FillRefund(
            ReceiptRequest request,
            ChequeTask chequeTask,
            IViewManager viewManager,
            IOperationService operationService,
            RuntimeState runtimeState,
            ILog log)
        {
            // Checked up front, so a null view manager fails even when no dialog would be needed.
            if (viewManager is null) throw new ArgumentNullException(nameof(viewManager));

            // Null for prepayment refunds and whenever the order's last cheque number is missing
            // or not a positive integer.
            int? originFd = ResolveFdNumberFromOrder(chequeTask, operationService);
            // The module number from runtime state is paired only with an FD found on the order.
            string? originFn = originFd.HasValue ? runtimeState.FiscalModuleNumber : null;

            // For prepayment refunds a valid document reference replaces both numbers; otherwise
            // originFd stays null and the dialog below is used.
            if (chequeTask.PrepaymentIds?.Count > 0)
            {
                // the cheque task references the original fiscal document —
                // read the receipt requisites from it directly
                (int, string)? fromDocument = ResolvePrepaymentOriginFromDocument(
                    chequeTask, operationService, log);
                if (fromDocument != null)
                {
                    originFd = fromDocument.Value.Item1;
                    originFn = fromDocument.Value.Item2;
                }
            }

            // Reached when neither source gave an FD; the dialog throws on cancel or unusable
            // input, so past this block originFd has a value.
            if (!originFd.HasValue)
            {
                (int Fd, string Fn) refundData = RequestRefundDataFromUser(viewManager, runtimeState);
                originFd = refundData.Fd;
                originFn = refundData.Fn;
            }

            // Set last, so the request only becomes a return once an origin FD is known.
            request.OperationType = ReceiptOperationTypes.IncomeReturn;
            request.OriginFdNumber = originFd;
            request.OriginFnSerialNumber = originFn;
        }

        /// <summary>
        /// Tries to derive the original FD number from the last fiscal cheque number of the order.
        /// Returns null when not applicable (including prepayment refunds) or when no valid number can be determined.
        /// </summary>
        private static int? ResolveFdNumberFromOrder(ChequeTask chequeTask, IOperationService operationService)
        {
            if (chequeTask.PrepaymentIds?.Count > 0)
            {
                return null;
            }

            // A missing order, or any exception while fetching it, yields null here instead of
            // failing the receipt.
            IList<string>? chequeNumbers = GetOrderSafe(operationService, chequeTask.OrderId)?.FiscalChequeNumbers;

            if (chequeNumbers == null || chequeNumbers.Count == 0)
            {
                return null;
            }

            // Only the last entry is used; "0", negative or non-numeric values give null.
            if (int.TryParse(chequeNumbers.Last(), out int value) && value > 0)
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// Opens an extended input dialog to collect original FD number — either via barcode scan or manual entry.
        /// The entered text is read as an FD number first, then as a fiscal QR code.
        /// </summary>
        private static (int Fd, string Fn) RequestRefundDataFromUser(IViewManager viewManager,
            RuntimeState runtimeState)
        {
            // Barcode input is enabled so the number can be scanned or typed.
            var dialogSettings = new ExtendedInputDialogSettings
            {
                NumericInputMode = default,
                EnableBarcode = true,
                TabTitleBarcode = PluginResources.RefundTabTitleFdNumber
            };

            var result = viewManager.ShowExtendedInputDialog(
                PluginResources.RefundEnterFdNumberTitle,
                string.Empty,
                dialogSettings) as BarcodeInputDialogResult;

            // A null result, or a result of another type, is treated as cancellation.
            if (result == null)
            {
                throw new DeviceException(PluginResources.ErrorRefundCancelledByUser);
            }

            // Trimmed so that surrounding whitespace does not block the integer parse below.
            string barcodeText = result.Barcode?.Trim();

            if (string.IsNullOrWhiteSpace(barcodeText))
            {
                throw new DeviceException(PluginResources.ErrorQrCodeReadFailed);
            }

            // FD number entered directly (either barcode or numeric input)
            if (int.TryParse(barcodeText, out int fdNumber))
            {
                // A parsed value of zero or below is rejected rather than falling through to the
                // QR parse.
                if (fdNumber <= 0)
                {
                    throw new DeviceException(PluginResources.ErrorRefundInvalidFdNumber);
                }

                // A typed FD carries no module number, so the current one from runtime state is
                // used.
                return (fdNumber, runtimeState.FiscalModuleNumber);
            }

            // Fallback to the fiscal QR code format as a barcode payload, which carries both the
            // FD number and the FM number.
            return barcodeText.ParseFiscalQrCode();
        }

        /// <summary>
        /// Gets an order via IOperationService safely. Returns null if the order cannot be found.
        /// </summary>
        private static IOrder? GetOrderSafe(IOperationService operationService, Guid orderId)
        {
            // Catches every exception type, so lookup failures of any kind look like a missing
            // order to callers.
            try
            {
                return operationService.GetOrderById(orderId);
            }
            catch
            {
                return null;
            }
        }

        private static ReceiptPosition ToReceiptPosition(
            ChequeSale sale,
            IApiClient apiClient,
            int defaultCalcItemAttributeCode,
            ILog log)
        {
            // The provider returns the st rate and, through out parameters, the item attribute
            // code and VAT rate for this sale, with defaultCalcItemAttributeCode passed along to
            // it.
            string stRate = apiClient.TaxRateProvider.FindSuitableStRate(
                apiClient,
                sale,
                defaultCalcItemAttributeCode,
                out int calcItemAttributeCode,
                out string vatRate);

            // Both rates are mapped to the byte codes stored on the position.
            byte vatCode = apiClient.TaxRateProvider.GetVatByRate(vatRate);
            byte stCode = apiClient.TaxRateProvider.GetStByRate(stRate);

            log.Info(
                "Mapped sale '" + sale.Name + "' to receipt position: " +
                $"calcItemAttributeCode={calcItemAttributeCode}, vatRate={vatRate} -> vatCode={vatCode}, " +
                $"stRate={stRate} -> stCode={stCode}.");

            // Missing price, amount or sum become 0. A zero amount keeps the line out of price
            // recalculation and out of the donor search in ApplyPrepaymentDiscount.
            return new ReceiptPosition
            {
                CalcItemAttributeCode = calcItemAttributeCode,
                Sgtin = string.Empty,
                Name = sale.Name,
                Price = sale.Price ?? 0m,
                Quantity = sale.Amount ?? 0m, // Support fractional quantities (e.g. 2.5 kg, 0.75 L)
                Cost = sale.Sum ?? 0m,
                Measure = sale.GetMeasure(log),
                OriginalMeasureName = sale.MeasuringUnit?.Name,
                Vat = vatCode,
                St = stCode
            };
        }

        /// <summary>
        /// Reads the original FD number and FM serial number from the fiscal document referenced by the
        /// cheque task. Returns null when there is no reference, the document cannot be read or its
        /// requisites are not valid.
        /// </summary>
        private static (int, string)? ResolvePrepaymentOriginFromDocument(
            ChequeTask chequeTask,
            IOperationService operationService,
            ILog log)
        {
            Guid? originalDocumentId = chequeTask.OriginalDocumentId;
            // Without a reference the caller falls back to the dialog.
            if (!originalDocumentId.HasValue)
            {
                log.Info("Prepayment refund: no original fiscal document reference, requesting origin requisites from user.");
                return null;
            }

            Guid documentId = originalDocumentId.Value;
            IFiscalDocument? document;
            // Any read failure is logged with its exception and treated like a missing document.
            try
            {
                document = operationService.TryGetFiscalDocumentById(documentId);
            }
            catch (Exception ex)
            {
                log.Error(string.Format(
                    "Prepayment refund: failed to read fiscal document {0}: {1}. Requesting origin requisites from user.",
                    documentId,
                    ex.Message), ex);
                return null;
            }

            if (document == null)
            {
                log.Info(string.Format(
                    "Prepayment refund: fiscal document {0} not found, requesting origin requisites from user.",
                    documentId));
                return null;
            }

            string fmNumber = document.FsSerialNumber;
            // The FD must parse as a positive integer and the FM must be non-blank; if either
            // check fails, the caller uses the dialog.
            if (!int.TryParse(document.FsDocumentNumber, out int fdNumber) || fdNumber <= 0 || string.IsNullOrWhiteSpace(fmNumber))
            {
                log.Info(string.Format(
                    "Prepayment refund: fiscal document {0} has no valid FD/FM number (FD='{1}', FM='{2}'), requesting origin requisites from user.",
                    documentId,
                    document.FsDocumentNumber,
                    fmNumber));
                return null;
            }

            log.Info(string.Format(
                "Prepayment refund: origin requisites taken from fiscal document {0}: FD={1}, FM={2}.",
                documentId,
                fdNumber,
                fmNumber));
            return (fdNumber, fmNumber);
        }
    }
}
