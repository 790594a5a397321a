/*
 * Wraps another cash register and forwards each call to it, timing the fiscal operations as
 * telemetry. Receipt, bill, session, pay-in, pay-out, X and Z report, print and data requests run
 * through Execute, which opens a telemetry operation named after the calling member and marks it
 * succeeded or failed. Other calls, such as display, drawer, status and lifecycle ones, pass
 * straight through untimed. A Settings wrapper built from the device configuration is passed to
 * the telemetry service, which is initialized again on each Setup and Start.
 */
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry;
using Brarovo.Front.Api.UI;
using System;
using System.Runtime.CompilerServices;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin
{
    [UsedImplicitly]
    internal sealed class CashRegisterTelemetry : ICashRegister
    {
        /// <summary>
        /// The wrapped register that does the real work; every member delegates to it.
        /// </summary>
        private readonly ICashRegister cashRegister;
        private readonly ITelemetryService telemetry;

        /// <summary>
        /// Not readonly because Setup replaces it; this is the configuration handed to telemetry on
        /// Initialize.
        /// </summary>
        private Settings settings;

        public CashRegisterTelemetry(
            ICashRegister cashRegister,
            ITelemetryService telemetry,
            CashRegisterSettings settings)
        {
            this.cashRegister = cashRegister;
            this.telemetry = telemetry;
            this.settings = new Settings(settings);
        }
        public Guid DeviceId => this.cashRegister.DeviceId;
        public string DeviceName => this.cashRegister.DeviceName;

        public void CustomerDisplayIdle(TimeSpan timeToIdle) =>
            this.cashRegister.CustomerDisplayIdle(timeToIdle);
        public void CustomerDisplayText(CustomerDisplayTextTask task) =>
            this.cashRegister.CustomerDisplayText(task);
        public Data.Device.Results.DirectIoResult DirectIo(DirectIoTask task, IUser cashier, IViewManager viewManager)
        {
            return this.cashRegister.DirectIo(task, cashier, viewManager);
        }
        public Data.Device.Results.CashRegisterResult DoBillCheque(BillTask billTask, IViewManager viewManager) =>
            this.Execute(() => this.cashRegister.DoBillCheque(billTask, viewManager));
        public Data.Device.Results.CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager,
            IOperationDataContext context, IOperationService operationService)
        {
            return this.Execute(() => cashRegister.DoCheque(chequeTask, viewManager, context, operationService));
        }
        public Data.Device.Results.CashRegisterResult DoOpenSession(OpenSessionTask task, IUser cashier, IViewManager viewManager)
        {
            return this.Execute(() => this.cashRegister.DoOpenSession(task, cashier, viewManager));
        }
        public Data.Device.Results.CashRegisterResult DoPayIn(PayInTask task, IUser cashier, IViewManager viewManager)
        {
            return this.Execute(() => this.cashRegister.DoPayIn(task, cashier, viewManager));
        }
        public Data.Device.Results.CashRegisterResult DoPayOut(PayOutTask task, IUser cashier, IViewManager viewManager)
        {
            return this.Execute(() => this.cashRegister.DoPayOut(task, cashier, viewManager));
        }
        public Data.Device.Results.CashRegisterResult DoXReport(XReportTask task, IUser cashier, IViewManager viewManager)
        {
            return this.Execute(() => this.cashRegister.DoXReport(task, cashier, viewManager));
        }
        public Data.Device.Results.CashRegisterResult DoZReport(Data.Device.ICafeSession cafeSession, ZReportTask task, IUser cashier, IViewManager viewManager)
        {
            return this.Execute(() => this.cashRegister.DoZReport(cafeSession, task, cashier, viewManager));
        }
        public Data.Device.Results.CashRegisterResult GetCashRegisterData() =>
            this.Execute(this.cashRegister.GetCashRegisterData);
        public CashRegisterDriverParameters GetCashRegisterDriverParameters() =>
            this.cashRegister.GetCashRegisterDriverParameters();
        public Data.Device.Results.CashRegisterStatus GetCashRegisterStatus(Data.Device.Tasks.GetCashRegisterStatusTask task)
        {
            return this.cashRegister.GetCashRegisterStatus(task);
        }
        public Data.Device.Results.DeviceInfo GetDeviceInfo() => this.cashRegister.GetDeviceInfo();
        public Data.Device.Results.QueryInfoResult GetQueryInfo() => this.cashRegister.GetQueryInfo();
        public bool IsDrawerOpened() => this.cashRegister.IsDrawerOpened();
        public void OpenDrawer(IUser cashier, IViewManager viewManager) =>
            this.cashRegister.OpenDrawer(cashier, viewManager);
        public Data.Device.Results.CashRegisterResult PrintText(PrintTextTask task, IUser cashier, IViewManager viewManager)
        {
            return this.Execute(() => this.cashRegister.PrintText(task, cashier, viewManager));
        }
        public void RemoveDevice() => this.cashRegister.RemoveDevice();
        public void Setup(DeviceSettings settings)
        {
            // The cast throws InvalidCastException for device settings of another type, before the
            // inner register or telemetry is touched. The wrapper is replaced first, so if the
            // inner Setup then throws, the new settings stay stored but telemetry keeps its
            // earlier configuration.
            this.settings = new Settings((CashRegisterSettings)settings);

            this.cashRegister.Setup(settings);

            this.telemetry.Initialize(this.settings);
        }

        public void Start()
        {
            // Telemetry is initialized with the constructor's or latest Setup's settings before
            // the inner register starts, and the started event is tracked only if the inner Start
            // returns without throwing.
            this.telemetry.Initialize(this.settings);
            this.cashRegister.Start();
            this.telemetry.TrackPluginStarted();
        }

        public void Stop() => this.cashRegister.Stop();

        /// <summary>
        /// CallerMemberName fills name with the calling member, so a call from DoCheque records an
        /// operation called "DoCheque"; passing a name explicitly overrides it.
        /// </summary>
        private Data.Device.Results.CashRegisterResult Execute(
            Func<Data.Device.Results.CashRegisterResult> func,
            [CallerMemberName] string name = "")
        {
            using (var operation = this.telemetry.StartOperation(name))
            {
                try
                {
                    // Success is marked only after the inner call returns, so the operation spans
                    // the whole call.
                    var result = func();
                    operation.SetSuccessStatus();
                    return result;
                }
                catch (Exception ex)
                {
                    // The failure is recorded with its exception, then the bare throw rethrows it
                    // with the original stack trace; the using block disposes the operation on
                    // both paths after its status is set.
                    operation.SetFailedStatus(ex);
                    throw;
                }
            }
        }
    }
}
