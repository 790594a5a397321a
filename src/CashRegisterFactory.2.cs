using System;
using Microsoft.Extensions.DependencyInjection;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin
{
    internal sealed class CashRegisterFactory : ICashRegisterFactory
    {
        private readonly IServiceProvider serviceProvider;

        public CashRegisterFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            // Built once here; it reads FactoryCode and Description, so every device starts from
            // these same defaults.
            DefaultDeviceSettings = InitDefaultDeviceSettings();
        }

        /// <summary>
        /// Fixed identifier for this factory; the default settings carry the same value, so both
        /// always match.
        /// </summary>
        public string FactoryCode => "{6DFF9D30-3402-4724-A8CB-F395C2989F81}";

        public string Description => PluginResources.PluginName;

        public DeviceSettings DefaultDeviceSettings { get; }

        private DeviceSettings InitDefaultDeviceSettings()
        {
            return new CashRegisterSettings
            {
                FactoryCode = FactoryCode,
                Description = Description,
                Settings = Settings.OrderedDefaultSettings,
                OfdProtocolVersion = new DeviceCustomEnumSetting
                {
                    Name = "OfdProtocolVersion",
                    Label = PluginResources.OfdProtocolVersionLabel,
                    Values = [new DeviceCustomEnumSettingValue { Name = "1.0", IsDefault = true, Label = "1.0" }]
                },
                FiscalRegisterPaymentTypes = CashRegister.PaymentTypes,
                FiscalRegisterTaxItems = CashRegister.TaxItems,
            };
        }

        public ICashRegister Create(Guid deviceId, CashRegisterSettings settings)
        {
            if (settings is null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // All three are registered as singletons, so every device created here shares one
            // client and one RuntimeState.
            var apiClient = serviceProvider.GetRequiredService<IApiClient>();
            var runtimeState = serviceProvider.GetRequiredService<RuntimeState>();
            var logger = serviceProvider.GetRequiredService<ILog>();

            return new CashRegister(deviceId, settings, apiClient, runtimeState, logger);
        }
    }
}
