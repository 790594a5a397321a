// Stand-in for the host SDK's device tasks, orders, documents, dialogs and view manager: only
// what the plug-in uses. The view manager writes each dialog to the console and answers it with
// the text it was given.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Data.View;

namespace Brarovo.Front.Api.Data.Device.Tasks
{
    public class BillTask
    {
        public Document TextBeforeCheque { get; set; }
        public Document TextAfterCheque { get; set; }
    }

    public sealed class ChequeTask : BillTask
    {
        public Guid OrderId { get; set; }
        public int OrderNumber { get; set; }
        public bool IsRefund { get; set; }
        public List<ChequeSale> Sales { get; set; } = new();
        public decimal ResultSum { get; set; }
        public decimal CashPayment { get; set; }
        public List<ChequeCardPayment> CardPayments { get; set; } = new();
        public decimal PrepaymentSum { get; set; }
        public List<Guid> PrepaymentIds { get; set; }
        public Guid? OriginalDocumentId { get; set; }
    }

    public sealed class ChequeSale
    {
        public string Name { get; set; }
        public decimal? Price { get; set; }
        public decimal? Amount { get; set; }
        public decimal? Sum { get; set; }
        public string ItemCategory { get; set; }
        public MeasuringUnit MeasuringUnit { get; set; }
        public bool IsTaxable { get; set; }
        public decimal Vat { get; set; }
    }

    public sealed class MeasuringUnit
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public sealed class ChequeCardPayment
    {
        public decimal Sum { get; set; }
    }

    public enum CashRegisterStatusField
    {
        Session,
        CashPaymentSum,
    }

    public sealed class GetCashRegisterStatusTask
    {
        public List<CashRegisterStatusField> StatusFields { get; set; } = new();
    }

    public sealed class PayInTask
    {
        public decimal Sum { get; set; }
    }

    public sealed class PayOutTask
    {
        public decimal Sum { get; set; }
    }

    public sealed class OpenSessionTask
    {
    }

    public sealed class XReportTask
    {
    }

    public sealed class ZReportTask
    {
    }

    public sealed class PrintTextTask
    {
    }

    public sealed class DirectIoTask
    {
    }

    public sealed class CustomerDisplayTextTask
    {
    }
}

namespace Brarovo.Front.Api.Data.Print
{
    public sealed class Document
    {
        public XElement Markup { get; set; }
    }

    /// <summary>
    /// Markup the plug-in puts before and after the cheque when the host renders its template.
    /// </summary>
    public sealed class CashRegisterChequeExtensions(IEnumerable<XElement> beforeCheque, IEnumerable<XElement> afterCheque, Guid orderId, int orderNumber)
    {
        public IEnumerable<XElement> BeforeCheque { get; } = beforeCheque;
        public IEnumerable<XElement> AfterCheque { get; } = afterCheque;
        public Guid OrderId { get; } = orderId;
        public int OrderNumber { get; } = orderNumber;
    }
}

namespace Brarovo.Front.Api.Data.Orders
{
    public interface IOrder
    {
        IList<string> FiscalChequeNumbers { get; }
    }
}

namespace Brarovo.Front.Api.Data.Documents
{
    public interface IFiscalDocument
    {
        string FsDocumentNumber { get; }
        string FsSerialNumber { get; }
    }
}

namespace Brarovo.Front.Api.Data.Security
{
    public interface IUser
    {
    }
}

namespace Brarovo.Front.Api.Data.View
{
    public sealed class ExtendedInputDialogSettings
    {
        public bool NumericInputMode { get; set; }
        public bool EnableBarcode { get; set; }
        public string TabTitleBarcode { get; set; }
    }

    public class InputDialogResult
    {
    }

    public sealed class BarcodeInputDialogResult : InputDialogResult
    {
        public string Barcode { get; set; }
    }
}

namespace Brarovo.Front.Api.UI
{
    public interface IViewManager
    {
        InputDialogResult ShowExtendedInputDialog(string title, string message, ExtendedInputDialogSettings settings);
    }

    /// <summary>
    /// Shows each dialog on the console and answers it with the given text, as a scanned or
    /// typed barcode; no text answers as a cancelled dialog.
    /// </summary>
    public sealed class ViewManager(string answer = null) : IViewManager
    {
        public InputDialogResult ShowExtendedInputDialog(string title, string message, ExtendedInputDialogSettings settings)
        {
            Console.WriteLine($"DIALOG {title} [{settings.TabTitleBarcode}] {message} -> {answer ?? "cancelled"}");
            return answer == null ? null : new BarcodeInputDialogResult { Barcode = answer };
        }
    }
}
