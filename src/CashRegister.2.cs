using System;
using System.Collections.Generic;
using System.Globalization;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Misc.Enums;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Extensions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin
{
    internal sealed class CashRegister : ICashRegister
    {
        /// <summary>
        /// Static and shared: the factory defaults and GetQueryInfo hand out these same list
        /// instances, so changing them affects every device.
        /// </summary>
        public static List<FiscalRegisterPaymentType> PaymentTypes { get; } =
        [
            new()
            {
                Id = "0",
                Name = PluginResources.PaymentTypeCash,
            },
            new()
            {
                Id = "1",
                Name = PluginResources.PaymentTypeCashless,
            },
        ];

        /// <summary>
        /// Empty list, so no tax items are offered to the host.
        /// </summary>
        public static List<FiscalRegisterTaxItem> TaxItems { get; } = [];

        private readonly IApiClient apiClient;
        private readonly RuntimeState runtimeState;
        private readonly ILog logger;

        private string? statusMessage;
        private State state = State.Off;

        private Settings settings;
        private CashRegisterStatus? cashRegisterStatus;

        public CashRegister(Guid deviceId, CashRegisterSettings settings, IApiClient apiClient, RuntimeState runtimeState, ILog logger)
        {
            DeviceId = deviceId;
            this.settings = new Settings(settings);
            this.apiClient = apiClient;
            this.runtimeState = runtimeState;
            this.logger = logger;

            // The client gets its settings here, so it is configured before the first Start.
            apiClient.ApplySettings(this.settings);

            SetState(State.Off);
        }

        public Guid DeviceId { get; }

        public string DeviceName => PluginResources.PluginName;

        public DeviceInfo GetDeviceInfo()
        {
            // A non-empty status message wins over the state text; Shutdown and other states fall
            // back to an empty comment.
            var comment = !string.IsNullOrEmpty(statusMessage) ? statusMessage : state switch
            {
                State.Running => PluginResources.DeviceStateRunning,
                State.Off => PluginResources.DeviceStateStopped,
                State.Starting => PluginResources.DeviceStateStarting,
                _ => string.Empty,
            };

            return new DeviceInfo
            {
                State = state,
                Comment = comment,
                Settings = settings.CashRegisterSettings
            };
        }

        public void Start()
        {
            logger.MethodStarted(nameof(Start));

            SetState(State.Starting);

            try
            {
                // RuntimeState is one shared instance, so this flag is common to all devices of
                // the plugin.
                runtimeState.IsStarted = true;

                // Created only once and kept across restarts, so later starts keep the same status
                // object.
                cashRegisterStatus ??= new CashRegisterStatus();
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to start with error: {ex.Message}");
                // Stop returns the state to Off and clears IsStarted before the error is rethrown
                // as a DeviceException.
                Stop();
                throw new DeviceException(ex.Message);
            }

            SetState(State.Running);

            logger.MethodFinished(nameof(Start));
        }

        public void Stop()
        {
            logger.MethodStarted(nameof(Stop));

            SetState(State.Shutdown);

            // Any device stopping clears the shared flag.
            runtimeState.IsStarted = false;

            SetState(State.Off);

            logger.MethodFinished(nameof(Stop));
        }

        public void Setup(DeviceSettings newSettings)
        {
            if (newSettings is null)
            {
                throw new ArgumentNullException(nameof(newSettings));
            }

            logger.MethodStarted(nameof(Setup));

            // Captured before Stop, which always sets the state to Off; Autorun also makes a
            // stopped device start after setup.
            bool wasRunning = newSettings.Autorun || state == State.Running;

            Stop();

            // Throws InvalidCastException when the host passes settings of another type.
            var cashRegisterSettings = (CashRegisterSettings)newSettings;

            settings = new Settings(cashRegisterSettings);
            // The client takes the new settings while the device is stopped.
            apiClient.ApplySettings(settings);

            if (wasRunning)
            {
                Start();
            }

            logger.MethodFinished(nameof(Setup));
        }

        public void RemoveDevice()
        {
            Stop();
        }

        public CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager, IOperationDataContext context, IOperationService operationService)
        {
            logger.MethodStarted(nameof(DoCheque));

            // Only Running passes; Starting, Shutdown and Off all throw DeviceNotStartedException.
            CheckDeviceIsStarted();

            return BuildSuccessResult();
        }

        /// <summary>
        /// Unlike the other commands, this one does not require the device to be started.
        /// </summary>
        public CashRegisterResult GetCashRegisterData() => BuildSuccessResult();

        public CashRegisterResult DoZReport(ICafeSession cafeSession, ZReportTask task, IUser cashier, IViewManager viewManager)
        {
            logger.MethodStarted(nameof(DoZReport));

            CheckDeviceIsStarted();

            return BuildSuccessResult();
        }

        public CashRegisterStatus GetCashRegisterStatus(GetCashRegisterStatusTask task)
        {
            CheckDeviceIsStarted();

            // Running is set only after Start assigns the status, so it is not null here.
            return cashRegisterStatus!;
        }

        public CashRegisterResult DoXReport(XReportTask task, IUser cashier, IViewManager viewManager)
        {
            logger.MethodStarted(nameof(DoXReport));

            CheckDeviceIsStarted();

            return BuildSuccessResult();
        }

        public CashRegisterResult PrintText(PrintTextTask task, IUser cashier, IViewManager viewManager)
        {
            throw new NotSupportedException();
        }

        public CashRegisterResult DoOpenSession(OpenSessionTask task, IUser cashier, IViewManager viewManager)
        {
            logger.MethodStarted(nameof(DoOpenSession));

            CheckDeviceIsStarted();

            return BuildSuccessResult();
        }

        public CashRegisterResult DoPayIn(PayInTask task, IUser cashier, IViewManager viewManager)
        {
            logger.MethodStarted(nameof(DoPayIn));

            CheckDeviceIsStarted();

            return BuildSuccessResult();
        }

        public CashRegisterResult DoPayOut(PayOutTask task, IUser cashier, IViewManager viewManager)
        {
            logger.MethodStarted(nameof(DoPayOut));

            CheckDeviceIsStarted();

            return BuildSuccessResult();
        }

        public void OpenDrawer(IUser cashier, IViewManager viewManager)
        {
            logger.MethodStarted(nameof(OpenDrawer));

            CheckDeviceIsStarted();
        }

        /// <summary>
        /// Always reports the drawer as open.
        /// </summary>
        public bool IsDrawerOpened() => true;

        public QueryInfoResult GetQueryInfo()
        {
            return new QueryInfoResult
            {
                CapQueryElectronicJournalByLastSession = false,
                PaymentTypesInfo = PaymentTypes,
                TaxesInfo = TaxItems,
                SupportedCommands = [],
            };
        }

        public DirectIoResult DirectIo(DirectIoTask task, IUser cashier, IViewManager viewManager)
        {
            throw new NotSupportedException();
        }

        public CashRegisterResult DoBillCheque(BillTask billTask, IViewManager viewManager)
        {
            throw new NotSupportedException();
        }

        public void CustomerDisplayIdle(TimeSpan timeToIdle)
        {
            throw new NotSupportedException();
        }

        public void CustomerDisplayText(CustomerDisplayTextTask task)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// One static instance is returned to every caller.
        /// </summary>
        private static readonly CashRegisterDriverParameters DefaultCashRegisterDriverParameters = new()
        {
            CanPrintBarcode = false,
            CanPrintImage = false,
            CanPrintLogo = false,
            CanPrintQRCode = false,
            CanPrintText = false,
            CanUseFontSizes = false,
            Dpi = null,
            Font0Width = 42,
            Font1Width = 42,
            Font2Width = 42,
            IsCustomDuplicateCheckSupported = true,
            PrintDetailedChequeWithPrepay = true,
        };

        public CashRegisterDriverParameters GetCashRegisterDriverParameters() => DefaultCashRegisterDriverParameters;

        /// <summary>
        /// The default empty message clears any earlier one, so GetDeviceInfo falls back to the
        /// state text.
        /// </summary>
        private void SetState(State newState, string message = "")
        {
            state = newState;
            statusMessage = message;
        }

        private void CheckDeviceIsStarted()
        {
            if (state != State.Running)
            {
                throw new DeviceNotStartedException();
            }
        }

        private CashRegisterResult BuildSuccessResult()
        {
            return new CashRegisterResult(
                cashDrawerSum: null,
                cashDrawerSumAfterOperation: null,
                fiscalDayNumber: null,
                serialNumber: cashRegisterStatus?.SerialNumber,
                signature: null,
                shiftNumber: null,
                cashRegisterCheckNumber: null,
                cashRegisterDateTime: DateTime.Now.ToString(CultureInfo.InvariantCulture),
                error: null,
                qrCode: null,
                needToReconfirm: null
            );
        }
    }
}
