/*
 * Drives each cash-register call of the plug-in's device through a TestHost and checks what the
 * call leaves behind: the returned result fields, the markup collected by OperationService, the
 * drawer sum and the shift status. Most tests build on Started, which starts the device and opens
 * a shift, so the tests expect the shift opening to be fiscal document 1 and later fiscal calls to
 * take 2, 3 and so on. Cheques come from the Cheque helper, which pays each cheque fully in cash,
 * so drawer sums follow from item prices. Hosts are disposed by using, except in the telemetry
 * test, whose assertion needs the disposal to have run first.
 */
using System;
using System.Linq;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;
using Brarovo.Front.Api.UI;
using Xunit;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Tests
{
    /// <summary>
    /// One test per host call, through the plug-in as Plugin joins it.
    /// </summary>
    public sealed class JobTests
    {
        /// <summary>
        /// Builds a cheque from (name, price, quantity) triples: each sale's Sum is price times
        /// quantity, ResultSum adds the sums, and the whole result is paid as cash. For Tea 50 × 2
        /// and Bun 25.5 × 1 that gives 100 + 25.5 = 125.5, all of it CashPayment.
        /// </summary>
        private static ChequeTask Cheque(bool isRefund, params (string Name, decimal Price, decimal Quantity)[] items)
        {
            var cheque = new ChequeTask { OrderId = Guid.NewGuid(), IsRefund = isRefund };
            foreach (var item in items)
            {
                cheque.Sales.Add(new ChequeSale { Name = item.Name, Price = item.Price, Amount = item.Quantity, Sum = item.Price * item.Quantity });
            }

            // Sum.Value cannot be null here, because every sale added just above is given a Sum.
            cheque.ResultSum = cheque.Sales.Sum(s => s.Sum.Value);
            cheque.CashPayment = cheque.ResultSum;
            return cheque;
        }

        /// <summary>
        /// Starts the device on the settings it was created with, since there is no Setup call, and
        /// opens a shift, so the next fiscal document a test makes is expected to be number 2.
        /// </summary>
        private static TestHost Started()
        {
            var host = new TestHost();
            host.Device.Start();
            host.Device.DoOpenSession(new OpenSessionTask(), host.Cashier, host.View);
            return host;
        }

        [Fact]
        public void PluginLoadIsRefusedByTheLicence()
        {
            // PluginContext.Log is static and shared by every test, so the previous log is put
            // back in finally even if the plug-in throws.
            var log = new RecordingLog();
            var previous = PluginContext.Log;
            PluginContext.Log = log;
            try
            {
                // OperationService.RegisterCashRegisterFactory always throws
                // LicenseRestrictionException with "licence" in its message; with no Assert.Throws
                // here, the plug-in must log the refusal rather than let it escape.
                new Plugin().Dispose();
            }
            finally
            {
                PluginContext.Log = previous;
            }

            Assert.Contains(log.Lines, l => l.Contains("licence"));
            Assert.DoesNotContain(log.Lines, l => l.Contains("successfully registered"));
        }

        [Fact]
        public void FactoryCreatesTheTelemetryWrappedDeviceFromItsDefaultSettings()
        {
            using var host = new TestHost();
            // Assert.IsType matches the exact runtime type, so a subclass of CashRegisterTelemetry
            // would fail this check.
            Assert.IsType<CashRegisterTelemetry>(host.Device);
            Assert.Contains(host.Settings.Settings, s => s.Name == "BaseUrl");
        }

        [Fact]
        public void DeviceStartsStopsAndTakesNewSettings()
        {
            using var host = new TestHost();
            // Setup hands host.Settings to the device before Start; the expected comments come
            // from PluginResources, so they follow the resource text.
            host.Device.Setup(host.Settings);
            host.Device.Start();
            Assert.Equal((State.Started, PluginResources.DeviceStateRunning), (host.Device.GetDeviceInfo().State, host.Device.GetDeviceInfo().Comment));
            host.Device.Stop();
            Assert.Equal((State.Stopped, PluginResources.DeviceStateStopped), (host.Device.GetDeviceInfo().State, host.Device.GetDeviceInfo().Comment));
        }

        [Fact]
        public void SaleChequePrintsTheReceiptWithItsQrData()
        {
            using var host = Started();
            // The cast holds only while PluginContext.Operations is an OperationService, whose
            // Printed list keeps every document passed to PrintReceiptCheque.
            var operations = (OperationService)PluginContext.Operations;
            var result = host.Device.DoCheque(Cheque(false, ("Tea", 50m, 2m), ("Bun", 25.5m, 1m)), host.View, null, operations);

            // Document 1 is the shift opening done in Started, so the sale is document 2.
            Assert.Equal("2", result.DocumentNumber);
            var printed = operations.Printed.Last().Markup.ToString();
            // XElement.ToString escapes & as &amp;, hence the entity inside the expected query
            // text; ParseFiscalQrCode in RuleTests reads this same fd_number/fn_number form.
            Assert.Contains("fd_number=2&amp;fn_number=FM0000000001", printed);
            // GetReceiptMarkup writes ResultSum with the format 0.00 into the Total pair: 100 +
            // 25.5 prints as 125.50.
            Assert.Contains("125.50", printed);
        }

        [Fact]
        public void ReturnChequeRefersToTheOriginalReceipt()
        {
            using var host = Started();
            host.Device.DoCheque(Cheque(false, ("Tea", 50m, 2m)), host.View, null, PluginContext.Operations);
            // The dialog is answered with "2", the number of the sale made just above; the return
            // becomes 3 after the opening (1) and that sale (2).
            var result = host.Device.DoCheque(Cheque(true, ("Tea", 50m, 1m)), new ViewManager("2"), null, PluginContext.Operations);

            Assert.Equal("3", result.DocumentNumber);
            // 100 in cash from the sale, less the 50 paid back on the return, leaves 50 in the
            // drawer.
            Assert.Equal(50m, host.Device.GetCashRegisterData().CashSum);
        }

        [Fact]
        public void OpenShiftStartsTheFirstSession()
        {
            using var host = new TestHost();
            host.Device.Start();
            var result = host.Device.DoOpenSession(new OpenSessionTask(), host.Cashier, host.View);
            // On a fresh host the first shift is session 1, and its opening is fiscal document 1.
            Assert.Equal(1, result.Session);
            Assert.Equal("1", result.DocumentNumber);
        }

        [Fact]
        public void XReportLeavesTheShiftOpen()
        {
            using var host = Started();
            var result = host.Device.DoXReport(new XReportTask(), host.Cashier, host.View);
            Assert.Equal(1, result.Session);
            // Only Session is asked for; these tests read SessionStatus 1 as an open shift and,
            // after a Z report, 0 as a closed one.
            var status = host.Device.GetCashRegisterStatus(new GetCashRegisterStatusTask { StatusFields = { CashRegisterStatusField.Session } });
            Assert.Equal(1, status.SessionStatus);
        }

        [Fact]
        public void ZReportClosesTheShiftWithItsTotals()
        {
            using var host = Started();
            host.Device.DoCheque(Cheque(false, ("Tea", 40m, 1m)), host.View, null, PluginContext.Operations);
            var result = host.Device.DoZReport(null, new ZReportTask(), host.Cashier, host.View);

            // The single Tea cheque of 40 × 1 is the whole income of the shift.
            Assert.Equal(40m, result.TotalIncomeSum);
            var status = host.Device.GetCashRegisterStatus(new GetCashRegisterStatusTask { StatusFields = { CashRegisterStatusField.Session } });
            Assert.Equal(0, status.SessionStatus);
        }

        [Fact]
        public void PayInAddsCashToTheDrawer()
        {
            using var host = Started();
            host.Device.DoPayIn(new PayInTask { Sum = 100m }, host.Cashier, host.View);
            Assert.Equal(100m, host.Device.GetCashRegisterData().CashSum);
        }

        [Fact]
        public void PayOutTakesCashFromTheDrawer()
        {
            using var host = Started();
            host.Device.DoPayIn(new PayInTask { Sum = 100m }, host.Cashier, host.View);
            host.Device.DoPayOut(new PayOutTask { Sum = 30m }, host.Cashier, host.View);
            // 100 paid in, less 30 paid out, leaves 70.
            Assert.Equal(70m, host.Device.GetCashRegisterData().CashSum);
        }

        [Fact]
        public void StatusAndCashDataReportTheShiftAndTheDrawer()
        {
            using var host = Started();
            host.Device.DoPayIn(new PayInTask { Sum = 12.5m }, host.Cashier, host.View);
            var status = host.Device.GetCashRegisterStatus(new GetCashRegisterStatusTask
            {
                StatusFields = { CashRegisterStatusField.Session, CashRegisterStatusField.CashPaymentSum }
            });

            Assert.Equal(1, status.SessionStatus);
            // CashPaymentSum is compared with the double 12.5, while CashSum takes the decimal
            // 12.5m; both reflect the one pay-in.
            Assert.Equal(12.5, status.CashPaymentSum);
            Assert.Equal(12.5m, host.Device.GetCashRegisterData().CashSum);
        }

        [Fact]
        public void DrawerInfoAndDriverParametersAnswerAStartedDevice()
        {
            using var host = Started();
            host.Device.OpenDrawer(host.Cashier, host.View);
            Assert.True(host.Device.IsDrawerOpened());
            Assert.NotEmpty(host.Device.GetQueryInfo().PaymentTypesInfo);
            Assert.True(host.Device.GetCashRegisterDriverParameters().Font0Width > 0);
        }

        [Fact]
        public void TelemetryExportReachesTheCollector()
        {
            // No using here: Dispose has to run before the assertion, since the export is expected
            // to have reached host.Server by the time Dispose returns.
            var host = Started();
            host.Dispose();
            Assert.Contains(host.Server.TelemetryExports, e => e.StartsWith("/v1/"));
        }
    }
}
