/*
 * Implements the front's cash register device on top of an API client for the fiscal service.
 * Start applies the settings, verifies the PIN, stores the registration and fiscal module data in
 * the runtime state and then authorizes; Stop and Setup undo that and rebuild it. Each operation
 * (receipts, shift open and close, X report, cash in and out, status and totals) first requires
 * the Started state. It then makes one or two API calls and turns the response into a
 * CashRegisterResult that begins as BuildSuccessResult. The state field drives both that guard and
 * the device info reported to the front, and errors from the API calls reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Extensions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin
{
    /// <summary>
    /// Cash register device.
    /// </summary>
    internal sealed partial class CashRegister : ICashRegister
    {
        private readonly IApiClient apiClient;

        /// <summary>
        /// Receives the registration number, fiscal module number and its expiry date in Start.
        /// BuildSuccessResult and the receipt conversion read these values, and Start and Stop set
        /// its IsStarted flag.
        /// </summary>
        private readonly RuntimeState runtimeState;
        private readonly IReceiptPrintingService receiptPrintingService;
        private readonly ILog logger;
        private string statusMessage;
        /// <summary>
        /// Rebuilt from the front's CashRegisterSettings in the constructor and in Setup. Start
        /// hands it to the API client, and DoCheque reads its default calc item attribute code from
        /// it.
        /// </summary>
        private Settings settings;
        /// <summary>
        /// Lifecycle: Start moves Stopped to Starting to Started, Stop passes through Stopping back
        /// to Stopped, and CheckDeviceIsStarted accepts only Started.
        /// </summary>
        private State state = State.Stopped;

        public CashRegister(
            Guid deviceId,
            CashRegisterSettings settings,
            IApiClient apiClient,
            RuntimeState runtimeState,
            IReceiptPrintingService receiptPrintingService,
            ILog logger)
        {
            DeviceId = deviceId;
            this.settings = new Settings(settings);
            this.apiClient = apiClient;
            this.runtimeState = runtimeState;
            this.receiptPrintingService = receiptPrintingService;
            this.logger = logger;
            SetState(State.Stopped); // ensure correct initial state
        }

        /// <inheritdoc />
        public Guid DeviceId { get; }
        /// <inheritdoc />
        public string DeviceName => PluginResources.PluginName;

        /// <inheritdoc />
        public DeviceInfo GetDeviceInfo()
        {
            string comment = statusMessage ?? (state switch
            {
                State.Started => PluginResources.DeviceStateRunning,
                State.Stopped => PluginResources.DeviceStateStopped,
                State.Starting => PluginResources.DeviceStateStarting,
                _ => string.Empty
            });

            return new DeviceInfo { State = state, Comment = comment, Settings = settings.CashRegisterSettings };
        }

        /// <inheritdoc />
        public void Start()
        {
            logger.MethodStarted();
            // Starting stays visible to GetDeviceInfo while the API calls below run.
            SetState(State.Starting);

            try
            {
                // The steps run in order: the settings reach the client first, then the PIN check
                // whose reply fills the runtime state, then authorization. IsStarted is set only
                // once both calls have passed EnsureSuccess.
                apiClient.ApplySettings(settings);
                var verifyPinResponse = apiClient.VerifyPin().EnsureSuccess();
                runtimeState.RegistrationNumber = verifyPinResponse.RegistrationNumber;
                runtimeState.FiscalModuleNumber = verifyPinResponse.FiscalModuleNumber;
                runtimeState.FmExpirationDate = verifyPinResponse.FmExpirationDate;
                apiClient.Auth().EnsureSuccess();
                runtimeState.IsStarted = true;
            }
            catch (Exception ex)
            {
                logger.Error("Failed to start with error: " + ex.Message);
                // Stop resets the API client and returns the state to Stopped, so a failed start
                // does not leave the device half started. The exception is then raised again as a
                // DeviceException that carries only the original message, not its stack.
                Stop();
                throw new DeviceException(ex.Message);
            }

            SetState(State.Started);
            logger.MethodFinished();
        }

        /// <inheritdoc />
        public void Stop()
        {
            logger.MethodStarted();
            SetState(State.Stopping);
            // Stop has no guard and always unauthorizes and resets verification. That lets it
            // serve as a normal stop, as cleanup after a failed Start, and as the first step of
            // Setup and RemoveDevice.
            runtimeState.IsStarted = false;

            apiClient.Unauthorize();
            apiClient.ResetVerification();
            SetState(State.Stopped);
            logger.MethodFinished();
        }

        /// <inheritdoc />
        public void Setup(DeviceSettings newSettings)
        {
            if (newSettings is null)
                throw new ArgumentNullException(nameof(newSettings));

            logger.MethodStarted();

            // Read before Stop changes the state. The device restarts after the settings swap if
            // it was running or if autorun is set; for example, a stopped device whose new
            // settings have Autorun true is started here.
            var wasStarted = newSettings.Autorun || state == State.Started;

            Stop();
            // The cast throws InvalidCastException if the front passes settings of another type,
            // and by then Stop has already run.
            settings = new Settings((CashRegisterSettings) newSettings);

            if (wasStarted)
                Start();

            logger.MethodFinished();
        }

        /// <inheritdoc />
        public void RemoveDevice() => Stop();

        /// <inheritdoc />
        public CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager,
            IOperationDataContext context, IOperationService operationService)
        {
            logger.MethodStarted();

            try
            {
                CheckDeviceIsStarted();
                // The cheque task becomes a receipt request, built with the API client, the
                // default calc item attribute code, the UI and operation services and the runtime
                // state.
                var receiptRequest = chequeTask.ToReceiptRequest(apiClient, settings.DefaultCalcItemAttributeCode,
                    viewManager, operationService, runtimeState, this.logger);
                var receiptResponse = apiClient.Receipt(receiptRequest).EnsureSuccess();
                var result = BuildSuccessResult().UpdateWith(receiptResponse);
                // Printing runs only after the fiscal service has accepted the receipt. An
                // exception from printing therefore reaches the catch below with the receipt
                // already registered.
                receiptPrintingService.Print(DeviceId, chequeTask, receiptResponse, operationService, logger);
                
                logger.MethodFinished();
                return result;
            }
            catch (Exception exc)
            {
                logger.Error("DoCheque failed: " + exc.Message);
                // определение типа ошибки идет на основании той, которая возникает в API (например, пересменка)
                // поэтому здесь просто ошибки пробрасываются далее
                throw;
            }
        }

        /// <inheritdoc />
        public CashRegisterResult GetCashRegisterData()
        {
            logger.MethodStarted();

            CheckDeviceIsStarted();
            // A single API call supplies the cash totals, which are then layered onto the base
            // success result.
            var cashTransactionResponse = apiClient.CashTransaction().EnsureSuccess();
            
            logger.MethodFinished();
            return BuildSuccessResult().UpdateWith(cashTransactionResponse);
        }

        /// <inheritdoc />
        public CashRegisterResult DoZReport(ICafeSession cafeSession, ZReportTask task, IUser cashier,
            IViewManager viewManager)
        {
            logger.MethodStarted();

            CheckDeviceIsStarted();

            // если сессии не было - ошибку не выкидываем, а выполняем деавторизацию
            var response = apiClient.CloseShift();
            var closeShiftResponse = response.IsSessionAlreadyClosed() ? null : response.EnsureSuccess();

            // Authorization is dropped after every Z report, whether or not a shift was open,
            // while the device state stays Started.
            apiClient.Unauthorize();

            logger.MethodFinished();
            return closeShiftResponse == null ? BuildSuccessResult() : BuildSuccessResult().UpdateWith(closeShiftResponse);
        }

        /// <inheritdoc />
        public CashRegisterStatus GetCashRegisterStatus(GetCashRegisterStatusTask task)
        {
            logger.MethodStarted();

            CheckDeviceIsStarted();

            var result = new CashRegisterStatus();

            // Only the requested fields are fetched, each with its own API call. A field that was
            // not requested keeps its CashRegisterStatus default.
            if (task.StatusFields.Contains(CashRegisterStatusField.Session))
            {
                logger.Info("The session status was requested.");
                var response = apiClient.StateShift().EnsureSuccess();
                result.SessionStatus = response.GetSessionStatus();
                logger.InfoFormat("Actual session status (0 - closed, 1 - open, 2 - expired): {0}.",
                    result.SessionStatus);
            }

            if (task.StatusFields.Contains(CashRegisterStatusField.CashPaymentSum))
            {
                logger.Info("A cash amount was requested.");
                var cashTransactionResponse = apiClient.CashTransaction().EnsureSuccess();
                // The service total goes to the front's field as it is, and the log line below
                // prints it with two decimals.
                result.CashPaymentSum = cashTransactionResponse.TotalAmount;
                logger.InfoFormat("Cash total amount: {0:F2}", result.CashPaymentSum);
            }

            logger.MethodFinished();
            return result;
        }

        /// <inheritdoc />
        public CashRegisterResult DoXReport(XReportTask task, IUser cashier, IViewManager viewManager)
        {
            logger.MethodStarted();

            CheckDeviceIsStarted();

            var response = apiClient.XReport().EnsureSuccess();

            logger.MethodFinished();
            return BuildSuccessResult().UpdateWith(response);
        }

        public CashRegisterResult DoOpenSession(OpenSessionTask task, IUser cashier, IViewManager viewManager)
        {
            logger.MethodStarted();

            CheckDeviceIsStarted();
            var response = apiClient.OpenShift();
            // An already open shift counts as success: the plain success result is returned
            // without calling EnsureSuccess and without any shift data from the response.
            if (response.IsShiftAlreadyOpened())
            {
                return BuildSuccessResult();
            }

            var openShiftResponse = response.EnsureSuccess();

            logger.MethodFinished();
            return BuildSuccessResult().UpdateWith(openShiftResponse);
        }

        public CashRegisterResult DoPayIn(PayInTask task, IUser cashier, IViewManager viewManager)
        {
            logger.MethodStarted();

            CheckDeviceIsStarted();
            // The task sum goes unchanged to the deposit call, and DoPayOut below does the same
            // with Withdraw.
            var response = apiClient.Deposit(task.Sum).EnsureSuccess();

            logger.MethodFinished();
            return BuildSuccessResult().UpdateWith(response);
        }

        public CashRegisterResult DoPayOut(PayOutTask task, IUser cashier, IViewManager viewManager)
        {
            logger.MethodStarted();

            CheckDeviceIsStarted();
            var response = apiClient.Withdraw(task.Sum).EnsureSuccess();

            logger.MethodFinished();
            return BuildSuccessResult().UpdateWith(response);
        }

        /// <inheritdoc />
        public void OpenDrawer(IUser cashier, IViewManager viewManager)
        {
            logger.MethodStarted();
            CheckDeviceIsStarted();
            // Directly opening cash drawer is not supported by driver.
            // Fiscal cash registers always open cash drawer during operations with cash.
        }

        /// <inheritdoc />
        public bool IsDrawerOpened()
        {
            return true;
        }

        /// <inheritdoc />
        public QueryInfoResult GetQueryInfo()
        {
            // Reports the two payment types and the empty tax list, with no electronic journal
            // query by last session and no extra commands.
            return new QueryInfoResult
            {
                CapQueryElectronicJournalByLastSession = false,
                PaymentTypesInfo = PaymentTypes,
                TaxesInfo = TaxItems,
                SupportedCommands = new List<SupportedCommand>()
            };
        }

        /// <summary>
        /// Every caller gets this one static instance. All printing capabilities are off, and each
        /// of the three fonts is 42 characters wide.
        /// </summary>
        private static readonly CashRegisterDriverParameters DefaultCashRegisterDriverParameters =
            new CashRegisterDriverParameters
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
                IsCustomDuplicateCheckSupported = false,
                PrintDetailedChequeWithPrepay = true,
            };

        /// <inheritdoc />
        public CashRegisterDriverParameters GetCashRegisterDriverParameters() =>
            DefaultCashRegisterDriverParameters;

        /// <summary>
        /// The message parameter defaults to null, so a state change made without a message clears
        /// any earlier status message and GetDeviceInfo falls back to the state's own text.
        /// </summary>
        private void SetState(State newState, string message = null)
        {
            state = newState;
            statusMessage = message;
        }

        /// <summary>
        /// The operation methods call this guard first. It throws DeviceNotStartedException for any
        /// state other than Started, including Starting and Stopping.
        /// </summary>
        private void CheckDeviceIsStarted()
        {
            if (state != State.Started)
                throw new DeviceNotStartedException(PluginResources.ErrorDeviceNotStarted);
        }

        /// <summary>
        /// Способы оплаты.
        /// </summary>
        public static List<FiscalRegisterPaymentType> PaymentTypes { get; } = new List<FiscalRegisterPaymentType>(2)
        {
            new FiscalRegisterPaymentType
            {
                // The same list object is handed to the factory's default settings, so the device
                // and its defaults describe identical payment types.
                Id = "0",
                Name = PluginResources.PaymentTypeCash,
            },
            new FiscalRegisterPaymentType
            {
                Id = "1",
                Name = PluginResources.PaymentTypeCashless,
            },
        };
        
        /// <summary>
        /// Доступные значения НДС.
        /// </summary>
        public static List<FiscalRegisterTaxItem> TaxItems { get; } = new List<FiscalRegisterTaxItem>();

        /// <summary>
        /// Fills in only the registration number from the runtime state and the current local time,
        /// formatted with the invariant culture. Every other field stays null until UpdateWith adds
        /// data from a response.
        /// </summary>
        private CashRegisterResult BuildSuccessResult()
        {
            return new CashRegisterResult(
                cashPaymentsSum: null,
                cashPaymentsCashBoxSum: null,
                chequeNumber: null,
                cashError: null,
                registrationNumber: runtimeState.RegistrationNumber,
                session: null,
                chequeSessionNumber: null,
                dateTime: DateTime.Now.ToString(CultureInfo.InvariantCulture),
                qrCode: null,
                barCode: null,
                duplicate: null
            );
        }
    }
}
