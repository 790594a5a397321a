/*
 * Copies the fields of each fiscal service reply type into a cash-register result that the till
 * reads back after a device operation. Every overload writes into the result it is given and
 * returns that same instance, so a caller can create, fill and return the result in one
 * expression. Each overload copies only the fields its reply carries, and fields it does not touch
 * keep whatever the caller already set.
 */
using System.Globalization;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Extensions
{
    internal static class CashRegisterResultExtensions
    {
        public static CashRegisterResult UpdateWith(this CashRegisterResult result, OpenShiftResponse response)
        {
            result.Session = response.ShiftNumber;
            result.DocumentNumber = response.FdNumber.ToString();
            result.RtcDateTime = response.Date;
            result.DocumentSign = response.FiscalMark;
            result.FnSerialNumber = response.FmNumber;

            return result;
        }

        public static CashRegisterResult UpdateWith(this CashRegisterResult result, XReportResponse response)
        {
            result.Session = response.ShiftNumber;
            // FdNumber can be null here. The null-conditional call then leaves DocumentNumber null
            // instead of throwing, unlike the open-shift overload.
            result.DocumentNumber = response.FdNumber?.ToString();
            result.RtcDateTime = response.Date;
            result.DocumentSign = response.FiscalMark;
            result.FnSerialNumber = response.FmNumber;

            return result;
        }

        /// <summary>
        /// Sets no DocumentNumber or DocumentSign. Only the session, registration number, serial
        /// and time are copied from a cash operation reply.
        /// </summary>
        public static CashRegisterResult UpdateWith(this CashRegisterResult source, CashOperationResponse response)
        {
            source.Session = response.ShiftNumber;
            source.SerialNumber = response.RegistrationNumber;
            source.FnSerialNumber = response.FmNumber;
            source.RtcDateTime = response.Date;

            return source;
        }

        public static CashRegisterResult UpdateWith(this CashRegisterResult source, CloseShiftResponse response)
        {
            source.CashSum = response.CashTotal;
            source.TotalIncomeSum = response.TotalSum;
            source.Session = response.ShiftNumber;
            source.DocumentNumber = response.FdNumber.ToString();
            // Date is formatted with the invariant culture, so the stored text does not depend on
            // the regional settings the till runs under.
            source.RtcDateTime = response.Date.ToString(CultureInfo.InvariantCulture);
            source.DocumentSign = response.FiscalMark;
            source.FnSerialNumber = response.FmNumber;

            return source;
        }

        public static CashRegisterResult UpdateWith(this CashRegisterResult source, ReceiptResponse response)
        {
            source.DocumentNumber = response.FdNumber.ToString();
            source.DocumentSign = response.FiscalMark;
            source.FnSerialNumber = response.FmNumber;
            source.Session = response.ShiftNumber;
            source.SaleNumber = response.TicketNumber;
            source.SerialNumber = response.RegistrationNumber;
            source.RtcDateTime = response.Date.ToString(CultureInfo.InvariantCulture);

            return source;
        }

        public static CashRegisterResult UpdateWith(this CashRegisterResult source, CashTransactionResponse response)
        {
            // Only CashSum is written here; the explicit cast converts TotalAmount to the decimal
            // type CashSum takes.
            source.CashSum = (decimal)response.TotalAmount;
            return source;
        }
    }
}
