/*
 * Contract for the client of the fiscal service. It covers settings, sign-in and PIN control,
 * shift state and life cycle, X reports, cash operations, tax rates and receipts. Every operation
 * returns its typed response wrapped in an ApiResult, except the settings and reset methods.
 */
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api
{
    using Models;

    using Services;

    using System.Collections.Generic;

    internal interface IApiClient
    {
        TaxRateProvider TaxRateProvider { get; }

        void ApplySettings(Settings settings);

        void Unauthorize();

        ApiResult<VerifyPinResponse> VerifyPin();

        void ResetVerification();

        ApiResult<AuthResponse> Auth();

        ApiResult<StateShiftResponse> StateShift();

        ApiResult<OpenShiftResponse> OpenShift();

        ApiResult<XReportResponse> XReport();

        ApiResult<CashTransactionResponse> CashTransaction();

        ApiResult<List<TaxRateItem>> GetAvailableTaxRates();

        ApiResult<CashOperationResponse> Deposit(decimal amount);

        ApiResult<CashOperationResponse> Withdraw(decimal amount);

        ApiResult<ReceiptResponse> Receipt(ReceiptRequest request);

        ApiResult<CloseShiftResponse> CloseShift();
    }
}
