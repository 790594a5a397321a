/*
 * Adds a public ApiClient method that returns a result holding a list of tax-rate items.
 */
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api;

internal sealed partial class ApiClient
{
    /// <summary>
    /// Passes GetAvailableTaxRates' result back unchanged, with no extra handling.
    /// </summary>
    public ApiResult<System.Collections.Generic.List<TaxRateItem>> AvailableTaxRates() => GetAvailableTaxRates();
}
