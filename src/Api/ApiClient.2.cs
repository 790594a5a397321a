using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services;


namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api;

internal sealed class ApiClient : IApiClient
{
    private const string JsonMediaType = "application/json";

    private const string HeaderAuthorization = "Authorization";
    private const string HeaderWidthReceipt = "WIDTH-RECEIPT";
    private const string HeaderResponseType = "Response-Type";

    private static readonly JsonSerializerSettings SerializerSettings = new()
    {
        NullValueHandling = NullValueHandling.Ignore,
    };

    private readonly HttpClientFactory httpClientFactory;
    private HttpClient? httpClient;
    private readonly ILog logger;

    private string? accessToken;
    private Settings? currentSettings;

    public ApiClient(HttpClientFactory httpClientFactory, ILog logger)
    {
        this.httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public void ApplySettings(Settings settings)
    {
        if (settings == null)
            throw new ArgumentNullException(nameof(settings));
        if (string.IsNullOrWhiteSpace(settings.BaseUrl))
            throw new DeviceException(PluginResources.ErrorBaseUrlEmpty);

        httpClient = httpClientFactory.Create(settings);
        currentSettings = settings;
        logger.Info($"ApiClient settings applied: Url={settings.BaseUrl}, timeout={settings.RequestTimeout}s");
    }

    /// <summary>
    /// Requires ApplySettings to have run first; the null-forgiving access throws otherwise.
    /// </summary>
    public ApiResult<VerifyPinResponse> VerifyPin()
    {
        var request = new VerifyPinRequest
        {
            RegistrationNumber = currentSettings!.RegistrationNumber,
            Pin = currentSettings.Pin
        };
        return Send<VerifyPinResponse>("driver/verify-pin", request);
    }
    
    /// <summary>
    /// Only a successful login replaces the stored token; a failed one leaves any earlier token in
    /// place.
    /// </summary>
    public ApiResult<AuthResponse> Auth()
    {
        var request = new AuthRequest
        {
            Login = currentSettings!.Login,
            Password = currentSettings.Password,
        };

        var result = Send<AuthResponse>("driver/auth", request);
        if (result.IsSuccess) {
            accessToken = result.Data!.AccessToken;
            logger.Info("Access token received and stored");
        }

        return result;
    }

    /// <summary>
    /// Authorized headers carry no receipt width, unlike the document calls below.
    /// </summary>
    public ApiResult<StateShiftResponse> StateShift()
    {
        var headers = ApiRequestHeaders.Authorized(GetAccessToken());
        return Send<StateShiftResponse>("driver/state-shift", headers: headers);
    }

    public ApiResult<JObject> OpenShift()
    {
        var headers = ApiRequestHeaders.Document(GetAccessToken(), currentSettings!.ReceiptWidth);
        // An empty object forces a POST with a "{}" body, since Send picks GET whenever the body
        // is null.
        return Send<JObject>("driver/open-shift", new object(), headers);
    }

    public ApiResult<JObject> XReport()
    {
        var headers = ApiRequestHeaders.Document(GetAccessToken(), currentSettings!.ReceiptWidth);
        return Send<JObject>("driver/x-report", headers: headers);
    }

    public ApiResult<CashTransactionResponse> CashTransaction()
    {
        var headers = ApiRequestHeaders.Authorized(GetAccessToken());
        return Send<CashTransactionResponse>("driver/cash-transaction", headers: headers);
    }

    public ApiResult<System.Collections.Generic.List<TaxRateItem>> AvailableTaxRates()
    {
        var headers = ApiRequestHeaders.Authorized(GetAccessToken());
        return Send<System.Collections.Generic.List<TaxRateItem>>("driver/cash-register/available-tax-rates",
            headers: headers);
    }

    /// <summary>
    /// Amount is serialized as a JSON number from the double.
    /// </summary>
    public ApiResult<JObject> Deposit(double amount)
    {
        var headers = ApiRequestHeaders.Document(GetAccessToken(), currentSettings!.ReceiptWidth);
        var body = new CashOperationRequest { Amount = amount };
        return Send<JObject>("driver/cash-transaction/deposit", body, headers);
    }

    public ApiResult<JObject> Withdraw(double amount)
    {
        var headers = ApiRequestHeaders.Document(GetAccessToken(), currentSettings!.ReceiptWidth);
        var body = new CashOperationRequest { Amount = amount };
        return Send<JObject>("driver/cash-transaction/withdraw", body, headers);
    }

    public ApiResult<JObject> Receipt(ReceiptRequest request)
    {
        if (request == null) throw new ArgumentNullException(nameof(request));
        var headers = ApiRequestHeaders.Document(GetAccessToken(), currentSettings!.ReceiptWidth);
        return Send<JObject>("driver/cash-register/receipt", request, headers);
    }

    public ApiResult<JObject> CloseShift()
    {
        var headers = ApiRequestHeaders.Document(GetAccessToken(), currentSettings!.ReceiptWidth);
        return Send<JObject>("driver/close-shift", new object(), headers);
    }

    /// <summary>
    /// Any non-null body makes the call a POST; null makes it a GET with no content.
    /// </summary>
    private ApiResult<TResponse> Send<TResponse>(string path, object? body = null, ApiRequestHeaders? headers = null)
    {
        return Execute(() =>
        {
            var method = body != null ? HttpMethod.Post : HttpMethod.Get;
            // The path is relative, so it resolves against the base address of the client built in
            // ApplySettings.
            using var request = new HttpRequestMessage(method, path);

            if (body != null)
            {
                var json = JsonConvert.SerializeObject(body, SerializerSettings);
                request.Content = new StringContent(json, Encoding.UTF8, JsonMediaType);
            }

            ApplyHeaders(request, headers);

            logger.Info($"{method.Method} {path}");
            // Blocks on the async call because the whole interface is synchronous.
            var response = httpClient!.SendAsync(request).GetAwaiter().GetResult();
            return HandleResponse<TResponse>(response, path);
        }, path);
    }

    /// <summary>
    /// Headers are added without validation so the Authorization value and custom names pass as
    /// given; null fields are skipped.
    /// </summary>
    private void ApplyHeaders(HttpRequestMessage request, ApiRequestHeaders? headers)
    {
        if (headers == null) return;

        if (headers.Authorization != null)
            request.Headers.TryAddWithoutValidation(HeaderAuthorization, headers.Authorization);

        if (headers.WidthReceipt.HasValue) 
            request.Headers.TryAddWithoutValidation(HeaderWidthReceipt, headers.WidthReceipt.Value.ToString());

        if (headers.ResponseType != null) 
            request.Headers.TryAddWithoutValidation(HeaderResponseType, headers.ResponseType);
    }

    /// <summary>
    /// Error statuses return a Failure when the body parses as an error response, and throw
    /// otherwise; success with a blank or unparsable body always throws.
    /// </summary>
    private ApiResult<TResponse> HandleResponse<TResponse>(HttpResponseMessage response, string path)
    {
        var raw = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

        if (!response.IsSuccessStatusCode)
        {
            logger.Error($"HTTP {(int)response.StatusCode} on {path}: {raw}");

            var errorResponse = TryExtractErrorResponse(raw);
            if (errorResponse != null)
                return ApiResult<TResponse>.Failure(errorResponse);

            throw new DeviceException(string.Format(PluginResources.ErrorHttpStatus, (int)response.StatusCode, raw));
        }

        if (string.IsNullOrWhiteSpace(raw))
        {
            logger.Error($"Empty response on {path}");
            throw new DeviceException(PluginResources.ErrorEmptyResponse);
        }

        try
        {
            // A JSON "null" body deserializes to null and is turned into a deserialization error
            // instead of a Success with no data.
            var data = JsonConvert.DeserializeObject<TResponse>(raw, SerializerSettings)
                       ?? throw new JsonException("Deserialization returned null");
            return ApiResult<TResponse>.Success(data);
        }
        catch (JsonException ex)
        {
            logger.Error($"Deserialization error on {path}: {ex.Message}");
            throw new DeviceException(PluginResources.ErrorDeserialization);
        }
    }

    /// <summary>
    /// Every failure leaves as a DeviceException; ones already raised pass through untouched so
    /// their messages are not wrapped twice.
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
            logger.Error($"Network error on {path}: {ex.Message}");
            throw new DeviceException(PluginResources.ErrorNetwork);
        }
        catch (TaskCanceledException)
        {
            logger.Error($"Timeout on {path}");
            throw new DeviceException(PluginResources.ErrorTimeout);
        }
        catch (Exception ex)
        {
            logger.Error($"Unexpected error on {path}: {ex.Message}");
            throw new DeviceException(string.Format(PluginResources.ErrorUnexpected, ex.Message));
        }
    }

    /// <summary>
    /// No token means Auth has not succeeded yet; the caller must log in again before any
    /// authorized call.
    /// </summary>
    private string GetAccessToken()
    {
        if (string.IsNullOrEmpty(accessToken))
            throw new DeviceException(PluginResources.ErrorReauthorizationRequired);
        return accessToken!;
    }

    /// <summary>
    /// Returns null for blank or non-JSON bodies so the caller falls back to the HTTP status
    /// message.
    /// </summary>
    private ApiErrorResponse? TryExtractErrorResponse(string responseBody)
    {
        if (string.IsNullOrWhiteSpace(responseBody))
            return null;

        try
        {
            return JsonConvert.DeserializeObject<ApiErrorResponse>(responseBody, SerializerSettings);
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
