/*
 * Creates cash register devices for the front. At construction it builds one default settings
 * object that shares the device's payment type and tax lists. On each Create it resolves the
 * runtime state, receipt printing service, logger, API client and telemetry service from the
 * service provider. It returns the new CashRegister wrapped in a CashRegisterTelemetry decorator,
 * together with the settings the device was created with.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin
{
    /// <summary>
    /// Factory that creates <see cref="ICashRegister"/> instances.
    /// </summary>
    internal sealed class CashRegisterFactory : ICashRegisterFactory
    {
        private readonly IServiceProvider serviceProvider;


        /// <summary>
        /// Initializes a new instance of the <see cref="CashRegisterFactory"/> class.
        /// </summary>
        public CashRegisterFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            // Built once here. FactoryCode and Description are expression-bodied, so both have
            // values before this call.
            DefaultDeviceSettings = InitDefaultDeviceSettings();
        }

        /// <summary>
        /// Unique identifier (specified by front, guid should be inserted here).
        /// </summary>
        public string FactoryCode => "{6DFF9D30-3402-4724-A8CB-F395C2989F81}";
        /// <summary>
        /// Some description.
        /// </summary>
        public string Description => PluginResources.PluginName;
        /// <summary>
        /// Default device settings.
        /// </summary>
        public DeviceSettings DefaultDeviceSettings { get; }
        
        /// <summary>
        /// Инициализирует настройки по умолчанию для создания касс через интерфейс класса.
        /// </summary>
        private DeviceSettings InitDefaultDeviceSettings()
        {
            // Combines the ordered default settings with a protocol version setting that offers a
            // single value marked as default. It reuses CashRegister's static payment type and tax
            // lists rather than copies.
            return new CashRegisterSettings
            {
                FactoryCode = FactoryCode,
                Description = Description,
                Settings = Brarovo.Front.Api.FpoKyrgyzstanPlugin.Settings.OrderedDefaultSettings,
                OfdProtocolVersion = new DeviceCustomEnumSetting
                {
                    Name = "OfdProtocolVersion",
                    Label = PluginResources.OfdProtocolVersionLabel,
                    Values = new System.Collections.Generic.List<DeviceCustomEnumSettingValue>(1)
                    {
                        new DeviceCustomEnumSettingValue
                        {
                            Name = "",
                            IsDefault = true,
                            Label = PluginResources.OfdProtocolVersionWithoutFfd,
                        }
                    }
                },
                FiscalRegisterPaymentTypes = CashRegister.PaymentTypes,
                FiscalRegisterTaxItems = CashRegister.TaxItems
            };
        }
        
        /// <inheritdoc />
        public ICashRegister Create(Guid deviceId, CashRegisterSettings settings)
        {
            // Checked before any service is resolved, so a null argument fails without touching
            // the provider.
            if (settings is null)
                throw new ArgumentNullException(nameof(settings));

            // Services are resolved again on every Create. GetRequiredService throws if one is not
            // registered, before any device is built.
            var runtimeState = serviceProvider.GetRequiredService<RuntimeState>();
            var receiptPrintingService = serviceProvider.GetRequiredService<IReceiptPrintingService>();
            var logger = serviceProvider.GetRequiredService<ILog>();
            var apiClient = serviceProvider.GetRequiredService<IApiClient>();
            // Описал телеметрию через декораторы, так как в интерфейсах ICashRegister и ICashRegisterFactory
            // нет возможности предоставить отдельный сервис для телеметрии.
            var telemetryService = serviceProvider.GetRequiredService<ITelemetryService>();

            return new CashRegisterTelemetry(new CashRegister(deviceId, settings, apiClient, runtimeState,
                    receiptPrintingService, logger),
    telemetryService, settings);
        }
    }
}
