/*
 * Sends fiscal-driver commands over HTTP and turns the replies into typed ApiResult values.
 * ApplySettings must run first. It builds the HttpClient through HttpClientFactory, stores the
 * settings whose ReceiptWidth every command reads, and hands PIN and login data to the two
 * handlers. Each command builds an ApiRequestParams and calls Send. Send serializes the body, adds
 * headers, passes the request through the QueryExecutor handler chain and lets Execute turn
 * transport failures into DeviceException. When the auth handler reports a completed
 * authorization, tax rates are reloaded through TaxRateProvider with this client.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Handlers;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Queries;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Extensions;

#nullable enable
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api
{
    /// <summary>
    /// HTTP-клиент для взаимодействия с Драйвер-ФП Сервер.
    /// Обёртка над HttpClient, QueryExecutor и хэндлерами верификации ПИН и авторизации.
    /// </summary>
    internal sealed partial class ApiClient : IApiClient, IDisposable
    {
        private readonly JsonSerializerSettings _serializerSettings;
        private readonly HttpClientFactory _httpClientFactory;
        private readonly ILog _logger;

        public ApiClient(
            HttpClientFactory httpClientFactory,
            VerifyPinHandler verifyPinHandler,
            AuthHandler authHandler,
            TaxRateProvider taxRateProvider,
            JsonSerializerSettings serializerSettings,
            ILog logger)
        {
            _httpClientFactory = httpClientFactory;
            _serializerSettings = serializerSettings;
            _verifyPinHandler = verifyPinHandler;
            _authHandler = authHandler;
            TaxRateProvider = taxRateProvider;

            // The event links the auth handler to this instance; Dispose removes the subscription
            // so the handler stops calling back into this client.
            _authHandler.OnAuthorizationComplete += OnAuthorizationCompleteHandler;
            _logger = logger;
            // The PIN handler is added before the auth handler. QueryExecutorBuilder therefore
            // makes the PIN handler the outer wrapper and the auth handler the inner one, directly
            // around the real send.
            _executor = QueryExecutorBuilder.Create()
                .Use(_verifyPinHandler)
                .Use(_authHandler)
                .Build();
        }

        public TaxRateProvider TaxRateProvider { get; }

        #region Settings

        /// <summary>
        /// Can be called again while running. HttpClientFactory disposes the previous client and
        /// the new one replaces it in the executor. A blank BaseUrl is rejected here, and a
        /// malformed URL or a non-positive timeout is rejected by the factory. In both cases
        /// nothing changes, because the executor, _currentSettings and the handlers are updated
        /// only after Create returns.
        /// </summary>
        public void ApplySettings(Settings settings)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));

            if (string.IsNullOrWhiteSpace(settings.BaseUrl))
                throw new DeviceException(PluginResources.ErrorBaseUrlEmpty);

            _executor.HttpClient = _httpClientFactory.Create(settings);
            _currentSettings = settings;

            _verifyPinHandler.RegistrationNumber = settings.RegistrationNumber;
            _verifyPinHandler.Pin = settings.Pin;

            _authHandler.Login = settings.Login;
            _authHandler.Password = settings.Password;

            _logger.Info(
                $"ApiClient settings applied: Url={settings.BaseUrl}, timeout={settings.RequestTimeout}s");
        }

        #endregion

        #region Верификация ПИН

        /// <summary>
        /// The PIN handler is given the executor's current HttpClient directly instead of going
        /// through Send.
        /// </summary>
        public ApiResult<VerifyPinResponse> VerifyPin()
        {
            return _verifyPinHandler.VerifyPin(_executor.HttpClient);
        }

        public void ResetVerification()
        {
            _verifyPinHandler.Reset();
        }

        #endregion

        #region Авторизация

        /// <summary>
        /// Like VerifyPin, this passes the current HttpClient straight to the handler rather than
        /// building ApiRequestParams.
        /// </summary>
        public ApiResult<AuthResponse> Auth()
        {
            return _authHandler.Auth(_executor.HttpClient);
        }

        public void Unauthorize()
        {
            _authHandler.Unauthorize();
        }

        #endregion

        #region 4.2.1 Состояние текущей смены ККМ

        /// <summary>
        /// Every command reads ReceiptWidth from the stored settings, so ApplySettings must have
        /// been called first; until then _currentSettings is null.
        /// </summary>
        public ApiResult<StateShiftResponse> StateShift()
        {
            var headers = ApiRequestHeaders.Document(_currentSettings!.ReceiptWidth);
            var requestParams = new ApiRequestParams("driver/state-shift", headers, HttpMethod.Get);
            return Send<StateShiftResponse>(requestParams);
        }

        #endregion

        #region 4.2.1 Открытие смены

        /// <summary>
        /// No method is given, so ApiRequestParams defaults to POST, and no body is attached.
        /// </summary>
        public ApiResult<OpenShiftResponse> OpenShift()
        {
            var headers = ApiRequestHeaders.Document(_currentSettings!.ReceiptWidth);
            var requestParams = new ApiRequestParams("driver/open-shift", headers);
            return Send<OpenShiftResponse>(requestParams);
        }

        #endregion

        #region 4.2.1 X-отчет

        public ApiResult<XReportResponse> XReport()
        {
            var headers = ApiRequestHeaders.Document(_currentSettings!.ReceiptWidth);
            var requestParams = new ApiRequestParams("driver/x-report", headers, HttpMethod.Get);
            return Send<XReportResponse>(requestParams);
        }

        #endregion

        #region 4.2.1 Общая сумма дохода

        /// <summary>
        /// <c>GET driver/cash-transaction</c>.
        /// Возвращает общую сумму внесения-выплаты по ФР.
        /// </summary>
        public ApiResult<CashTransactionResponse> CashTransaction()
        {
            var headers = ApiRequestHeaders.Document(_currentSettings!.ReceiptWidth);
            var requestParams = new ApiRequestParams(
                "driver/cash-transaction",
                headers,
                HttpMethod.Get);
            return Send<CashTransactionResponse>(requestParams);
        }

        #endregion

        #region 4.2.1 Налоговые ставки

        /// <summary>
        /// <c>GET driver/cash-register/available-tax-rates</c>.
        /// </summary>
        public ApiResult<List<TaxRateItem>> GetAvailableTaxRates()
        {
            var headers = ApiRequestHeaders.Document(_currentSettings!.ReceiptWidth);
            var requestParams = new ApiRequestParams(
                "driver/cash-register/available-tax-rates",
                headers,
                HttpMethod.Get);
            return Send<List<TaxRateItem>>(requestParams);
        }

        #endregion

        #region 4.2.5 Внесение наличных

        /// <summary>
        /// The amount is sent as a JSON body with the key amount, and the POST method comes from
        /// the ApiRequestParams default.
        /// </summary>
        public ApiResult<CashOperationResponse> Deposit(decimal amount)
        {
            var headers = ApiRequestHeaders.Document(_currentSettings!.ReceiptWidth);
            var body = new CashOperationRequest { Amount = amount };
            var requestParams = new ApiRequestParams("driver/cash-transaction/deposit", body, headers);
            return Send<CashOperationResponse>(requestParams);
        }

        #endregion

        #region 4.2.5 Выплата наличных

        /// <summary>
        /// Same body shape and method as Deposit; only the path differs.
        /// </summary>
        public ApiResult<CashOperationResponse> Withdraw(decimal amount)
        {
            var headers = ApiRequestHeaders.Document(_currentSettings!.ReceiptWidth);
            var body = new CashOperationRequest { Amount = amount };
            var requestParams = new ApiRequestParams("driver/cash-transaction/withdraw", body, headers);
            return Send<CashOperationResponse>(requestParams);
        }

        #endregion

        #region 4.2.4 Фискализация чека


        public ApiResult<ReceiptResponse> Receipt(ReceiptRequest request)
        {
            // A null request is rejected before any header or HTTP work; otherwise the request
            // object itself becomes the JSON body.
            if (request == null) throw new ArgumentNullException(nameof(request));

            var headers = ApiRequestHeaders.Document(_currentSettings!.ReceiptWidth);
            var requestParams = new ApiRequestParams(
                "driver/cash-register/receipt", request, headers);
            return Send<ReceiptResponse>(requestParams);
        }

        #endregion

        #region 4.2.1 Закрытие смены

        /// <summary>
        /// Like OpenShift, this is a POST with headers only and no body.
        /// </summary>
        public ApiResult<CloseShiftResponse> CloseShift()
        {
            var headers = ApiRequestHeaders.Document(_currentSettings!.ReceiptWidth);
            var requestParams = new ApiRequestParams("driver/close-shift", headers);
            return Send<CloseShiftResponse>(requestParams);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Only detaches the event handler; the HttpClient stays owned by HttpClientFactory, which
        /// disposes it itself.
        /// </summary>
        public void Dispose()
        {
            _authHandler.OnAuthorizationComplete -= OnAuthorizationCompleteHandler;
        }

        /// <summary>
        /// Runs when the auth handler raises OnAuthorizationComplete and passes this client itself
        /// to LoadActualData.
        /// </summary>
        private void OnAuthorizationCompleteHandler(object? sender, EventArgs e)
        {
            TaxRateProvider.LoadActualData(this);
        }

        #endregion

        /// <summary>
        /// The path is relative, such as driver/x-report, and resolves against the BaseAddress,
        /// which HttpClientFactory always ends with a slash. The request message is disposed when
        /// the lambda returns, after HandleResponse has produced the result.
        /// </summary>
        private ApiResult<TResponse> Send<TResponse>(ApiRequestParams requestParams)
        {
            return Execute(() =>
            {
                using var request = new HttpRequestMessage(requestParams.Method, requestParams.Path);
                ApplyBody(request, requestParams.Body);
                ApplyHeaders(request, requestParams.Headers);
                _logger.Request(request);
                return _executor.Send(request)
                    .HandleResponse<TResponse>(
                        requestParams.Path,
                        _logger,
                        _serializerSettings);
            }, requestParams.Path);
        }

        /// <summary>
        /// A null body leaves Content unset, as for the GET commands and for opening or closing a
        /// shift. Any other body is serialized with the shared settings and sent as UTF-8
        /// application/json.
        /// </summary>
        private void ApplyBody(HttpRequestMessage request, object? requestParamsBody)
        {
            if (requestParamsBody == null) return;
            
            var json = JsonConvert.SerializeObject(requestParamsBody, _serializerSettings);
            request.Content = new StringContent(json, Encoding.UTF8, JsonMediaType);
        }

        /// <summary>
        /// Each header is added only when its value is set; a width of 48, for example, gives
        /// WIDTH-RECEIPT: 48. TryAddWithoutValidation skips the header format checks that
        /// HttpRequestHeaders.Add applies.
        /// </summary>
        private void ApplyHeaders(HttpRequestMessage request, ApiRequestHeaders? headers)
        {
            if (headers == null) return;
            if (headers.WidthReceipt.HasValue)
            {
                request.Headers.TryAddWithoutValidation(
                    HeaderWidthReceipt, headers.WidthReceipt.Value.ToString());
            }

            if (headers.ResponseType != null)
            {
                request.Headers.TryAddWithoutValidation(
                    HeaderResponseType, headers.ResponseType);
            }
        }

        /// <summary>
        /// A DeviceException raised inside action is rethrown unchanged so that its message reaches
        /// the caller. Other failures are logged with the path and wrapped. HttpClient reports an
        /// elapsed Timeout as TaskCanceledException, which is why that case maps to the timeout
        /// message. C# requires these specific catches to stay before catch (Exception).
        /// </summary>
        private ApiResult<TResponse> Execute<TResponse>(Func<ApiResult<TResponse>> action, string path)
        {
            try
            {
                return action();
            }
            catch (DeviceException)
            {
                throw;
            }
            catch (HttpRequestException ex)
            {
                _logger.Error($"Network error on {path}: {ex.Message}");
                throw new DeviceException(PluginResources.ErrorNetwork);
            }
            catch (TaskCanceledException)
            {
                _logger.Error($"Timeout on {path}");
                throw new DeviceException(PluginResources.ErrorTimeout);
            }
            catch (Exception ex)
            {
                _logger.Error($"Unexpected error on {path}: {ex.Message}");
                throw new DeviceException(string.Format(PluginResources.ErrorUnexpected, ex.Message));
            }
        }

        /// <summary>
        /// Its HttpClient property stays null until ApplySettings assigns one.
        /// </summary>
        private readonly QueryExecutor _executor;
        private readonly VerifyPinHandler _verifyPinHandler;
        private readonly AuthHandler _authHandler;

        /// <summary>
        /// Null until ApplySettings has validated the URL and timeout and created a client.
        /// </summary>
        private Settings? _currentSettings;

        internal const string JsonMediaType = "application/json";
        /// <summary>
        /// Header names used by ApplyHeaders for the two ApiRequestHeaders values.
        /// </summary>
        private const string HeaderWidthReceipt = "WIDTH-RECEIPT";
        private const string HeaderResponseType = "Response-Type";
    }
}
