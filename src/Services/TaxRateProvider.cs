/*
 * Turns a sale into an ST rate code and converts rate codes to byte codes. The list of available
 * rates is cached from the API. FindSuitableStRate searches the cached list first, reloads it and
 * retries on failure, and as a last step retries with the product code 0, but only for sales whose
 * category was set explicitly. A search succeeds only when exactly one cached rate matches both
 * the calculation item attribute code and the VAT rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Enums;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Extensions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services
{
    internal sealed class TaxRateProvider
    {
        /// <summary>
        /// The code used for the last retry in FindSuitableStRate.
        /// </summary>
        private const int ProductCalcItemAttributeCode = 0;

        private readonly ILog logger;
        /// <summary>
        /// Order matters: GetStByRate returns the index, so ST_0→0, ST_1→1, ST_2→2, ST_3→3 and
        /// ST_5→4.
        /// </summary>
        private readonly string[] SupportedStRates;

        /// <summary>
        /// Starts empty, so until LoadActualData runs, every search fails at its first check and
        /// FindSuitableStRate reloads.
        /// </summary>
        private IEnumerable<TaxRateItem> taxRates = Array.Empty<TaxRateItem>();

        public TaxRateProvider(ILog logger)
        {
            this.logger = logger;
            SupportedStRates = new[] { StTypes.St0, StTypes.St1, StTypes.St2, StTypes.St3, StTypes.St5 };
        }

        public void LoadActualData(IApiClient apiClient)
        {
            logger.Info("Loading actual available tax rates...");
            // Replaces the whole cached list; nothing is merged with the earlier list.
            taxRates = apiClient.GetAvailableTaxRates().EnsureSuccess();
        }

        /// <summary>
        /// The calculation item attribute code is an output because it may be switched to 0 by the
        /// fallback. The caller then receives the code that was actually matched.
        /// </summary>
        public string FindSuitableStRate(IApiClient apiClient, ChequeSale sale, int defaultCalcItemAttributeCode, out int calculationItemAttributeCode, out string vatRate)
        {
            var categoryExplicit = sale.HasValidItemCategory();
            calculationItemAttributeCode = sale.GetCalcItemAttributeCode(defaultCalcItemAttributeCode);
            vatRate = sale.GetVatRate();

            var rawCategory = sale.ItemCategory == null ? "<null>" : $"'{sale.ItemCategory}'";
            logger.Info(
                $"Resolving taxes for sale '{sale.Name}': " +
                $"rawItemCategory={rawCategory}, isExplicitCategory={categoryExplicit}, isTaxable={sale.IsTaxable}, vatPercent={sale.Vat} " +
                $"-> calcItemAttributeCode={calculationItemAttributeCode}, vatRate={vatRate}.");

            if (!categoryExplicit)
            {
                logger.Info(
                    $"Applying default calcItemAttributeCode={calculationItemAttributeCode} " +
                    $"('{Api.Enums.CalcItemAttributeCodes.GetName(calculationItemAttributeCode)}') for sale '{sale.Name}' " +
                    $"because ItemCategory is missing or invalid (rawItemCategory={rawCategory}).");
            }

            // Up to three searches run: cached list, reloaded list, then reloaded list with code
            // 0.
            if (TryFindSuitableStRate(calculationItemAttributeCode, vatRate, out var stRate, out var exception))
            {
                logger.Info($"Found StRate={stRate} for calcItemAttributeCode={calculationItemAttributeCode} and vatRate={vatRate}.");
                return stRate;
            }

            logger.Warn($"Could not find a suitable StRate for calcItemAttributeCode={calculationItemAttributeCode} and vatRate={vatRate}. Reason: {exception.Message}. Reloading tax rates.");
            LoadActualData(apiClient);

            if (TryFindSuitableStRate(calculationItemAttributeCode, vatRate, out stRate, out exception))
            {
                logger.Info($"Found StRate={stRate} for calcItemAttributeCode={calculationItemAttributeCode} and vatRate={vatRate} after reloading tax rates.");
                return stRate;
            }

            logger.Warn($"Could not find a suitable StRate for calcItemAttributeCode={calculationItemAttributeCode} and vatRate={vatRate} after reloading tax rates. Reason: {exception.Message}");

            // Для позиции с явно заданной категорией повторяется поиск с кодом "Товар" (0).
            if (!categoryExplicit || calculationItemAttributeCode == ProductCalcItemAttributeCode)
            {
                // Reached for a defaulted category or when the code is already 0, where a retry
                // with 0 would repeat the same search. The error from the reloaded search is
                // thrown.
                logger.Warn($"Fallback to product calcItemAttributeCode={ProductCalcItemAttributeCode} is not applicable (isExplicitCategory={categoryExplicit}). Aborting.");
                throw exception;
            }

            logger.Info($"Attempting fallback to product calcItemAttributeCode={ProductCalcItemAttributeCode} (RMS-61181).");
            calculationItemAttributeCode = ProductCalcItemAttributeCode;

            if (TryFindSuitableStRate(calculationItemAttributeCode, vatRate, out stRate, out var fallbackException))
            {
                logger.Info($"Found StRate={stRate} using fallback calcItemAttributeCode={ProductCalcItemAttributeCode}.");
                return stRate;
            }

            logger.Warn($"Could not find a suitable StRate for fallback calcItemAttributeCode={ProductCalcItemAttributeCode} and vatRate={vatRate}.");
            // The error from the search with the original code is thrown, not fallbackException,
            // so the message refers to the sale's own category.
            throw exception;
        }

        private bool TryFindSuitableStRate(int calcItemAttributeCode, string vatRate, out string stRate, out Exception exception)
        {
            // Filters by code and then groups by VAT rate, giving one group per distinct VAT rate.
            // For example, two code-1 entries with VAT_12 form one group of two, which is rejected
            // below as ambiguous.
            var taxRatesByVatRate = taxRates
                .Where(r => r.CalculationItemAttributeCode == calcItemAttributeCode)
                .GroupBy(r => r.VatRate)
                .ToDictionary(r => r.Key);

            if (!taxRatesByVatRate.Any())
            {
                var message = string.Format(
                    PluginResources.ErrorCalcItemAttributeNotRegistered,
                    Api.Enums.CalcItemAttributeCodes.GetName(calcItemAttributeCode));

                exception = new DeviceException(message);
                stRate = null;
                return false;
            }

            // Building this message calls GetVatPercentByRate. For any rate other than VAT_0 or
            // VAT_12, that call throws its own DeviceException, which escapes instead of returning
            // false.
            if (!taxRatesByVatRate.TryGetValue(vatRate, out var suitableTaxRates))
            {
                var message = string.Format(
                    PluginResources.CouldNotFindAvailableVat,
                    GetVatPercentByRate(vatRate));

                exception = new DeviceException(message);
                stRate = null;
                return false;
            }

            var suitableTaxRatesCount = suitableTaxRates.Count();

            // More than one match is reported as ambiguous rather than choosing one of them.
            if (suitableTaxRatesCount > 1)
            {
                var message = string.Format(
                    PluginResources.StRateSearchCriteriaIsAmbiguous,
                    calcItemAttributeCode,
                    GetVatPercentByRate(vatRate));

                exception = new DeviceException(message);
                stRate = null;
                return false;
            }

            stRate = suitableTaxRates.First().StRate;
            exception = null;
            return true;
        }

        /// <summary>
        /// Returns an index code (VAT_12→1), unlike GetVatPercentByRate, which returns the
        /// percentage (VAT_12→12).
        /// </summary>
        public byte GetVatByRate(string vatRate)
        {
            return vatRate switch
            {
                VatTypes.Vat0 => 0,
                VatTypes.Vat12 => 1,
                _ => throw new DeviceException(string.Format(PluginResources.VatRateIsNotSupported, vatRate))
            };
        }

        public byte GetVatPercentByRate(string vatRate)
        {
            return vatRate switch
            {
                VatTypes.Vat0 => 0,
                VatTypes.Vat12 => 12,
                _ => throw new DeviceException(string.Format(PluginResources.VatRateIsNotSupported, vatRate))
            };
        }

        public byte GetStByRate(string stRate)
        {
            if (string.IsNullOrWhiteSpace(stRate))
                throw new DeviceException(PluginResources.StRateIsEmpty);

            // Matching is exact and case-sensitive, so "st_1" or " ST_1" is rejected as
            // unsupported.
            var stRateIndex = Array.IndexOf(SupportedStRates, stRate);
            if (stRateIndex < 0)
                throw new DeviceException(string.Format(PluginResources.UnsupportedStRate, stRate));

            return (byte)stRateIndex;
        }
    }
}
