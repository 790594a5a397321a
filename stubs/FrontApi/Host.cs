// Stand-in for the host program's plug-in SDK (Brarovo.Front.Api), which is on no registry.
// It holds only the types and members the plug-in uses. The host sets PluginContext; this
// stand-in logs to the console, prints documents to the console and refuses every licence.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Documents;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;

namespace Brarovo.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface ILog
    {
        void Info(string message);
        void InfoFormat(string format, params object[] args);
        void Warn(string message);
        void WarnFormat(string format, params object[] args);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    /// <summary>
    /// Writes each log line to the console, prefixed with its level.
    /// </summary>
    public sealed class ConsoleLog : ILog
    {
        public void Info(string message) => Console.WriteLine("INFO  " + message);
        public void InfoFormat(string format, params object[] args) => Info(string.Format(format, args));
        public void Warn(string message) => Console.WriteLine("WARN  " + message);
        public void WarnFormat(string format, params object[] args) => Warn(string.Format(format, args));
        public void Error(string message) => Console.WriteLine("ERROR " + message);
        public void Error(string message, Exception exception) => Error(message + Environment.NewLine + exception);
    }

    /// <summary>
    /// What the host hands to a loaded plug-in; the host sets these before creating the plug-in.
    /// </summary>
    public static class PluginContext
    {
        public static ILog Log { get; set; } = new ConsoleLog();
        public static IOperationService Operations { get; set; } = new OperationService();
        public static IIntegrationService Integration { get; set; } = new IntegrationService();
    }

    public interface IIntegrationService
    {
        string GetApplicationVersion();
    }

    public sealed class IntegrationService : IIntegrationService
    {
        public string GetApplicationVersion() => typeof(PluginContext).Assembly.GetName().Version.ToString();
    }

    public interface IOperationDataContext
    {
    }

    public interface IRestaurant
    {
        int? CrmId { get; }
        Guid DepartmentId { get; }
    }

    public interface ITerminal
    {
        Guid Id { get; }
    }

    public interface IOperationService
    {
        IDisposable RegisterCashRegisterFactory(ICashRegisterFactory factory);
        IRestaurant GetHostRestaurant();
        ITerminal GetHostTerminal();
        ICashRegisterInfo GetCashRegisterInfoById(Guid deviceId);
        IOrder GetOrderById(Guid orderId);
        IFiscalDocument TryGetFiscalDocumentById(Guid documentId);
        Document GetReceiptMarkup(ChequeTask chequeTask, CashRegisterChequeExtensions extensions, ICashRegisterInfo cashRegisterInfo);
        void PrintReceiptCheque(Guid deviceId, Document document);
    }

    /// <summary>
    /// The host's operations as this stand-in plays them: no licence is ever granted, orders and
    /// fiscal documents are those added to it, and printing writes the markup to the console.
    /// </summary>
    public sealed class OperationService : IOperationService, IRestaurant, ITerminal
    {
        public int? CrmId { get; set; }
        public Guid DepartmentId { get; set; } = Guid.NewGuid();
        public Guid Id { get; set; } = Guid.NewGuid();
        public Dictionary<Guid, IOrder> Orders { get; } = new();
        public Dictionary<Guid, IFiscalDocument> FiscalDocuments { get; } = new();
        public List<Document> Printed { get; } = new();

        public IDisposable RegisterCashRegisterFactory(ICashRegisterFactory factory) =>
            throw new LicenseRestrictionException($"No licence allows the cash register factory '{factory.Description}'.");

        public IRestaurant GetHostRestaurant() => this;

        public ITerminal GetHostTerminal() => this;

        public ICashRegisterInfo GetCashRegisterInfoById(Guid deviceId) => new CashRegisterInfo { Id = deviceId };

        public IOrder GetOrderById(Guid orderId) => Orders.TryGetValue(orderId, out var order) ? order : null;

        public IFiscalDocument TryGetFiscalDocumentById(Guid documentId) =>
            FiscalDocuments.TryGetValue(documentId, out var document) ? document : null;

        /// <summary>
        /// The host's receipt template: the text before the cheque, one pair per sale with the
        /// totals, then the text after the cheque.
        /// </summary>
        public Document GetReceiptMarkup(ChequeTask chequeTask, CashRegisterChequeExtensions extensions, ICashRegisterInfo cashRegisterInfo)
        {
            var sales = chequeTask.Sales.Select(s =>
                new XElement("pair", new XAttribute("left", s.Name), new XAttribute("right", $"{s.Sum:0.00}")));
            var total = new XElement("pair", new XAttribute("left", "Total"), new XAttribute("right", $"{chequeTask.ResultSum:0.00}"));
            return new Document { Markup = new XElement("doc", extensions.BeforeCheque, sales, total, extensions.AfterCheque) };
        }

        public void PrintReceiptCheque(Guid deviceId, Document document)
        {
            Printed.Add(document);
            Console.WriteLine($"PRINT on {deviceId}:{Environment.NewLine}{document.Markup}");
        }
    }
}
