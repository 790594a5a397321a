/*
 * Reads typed values by name from the cash register device settings, looking each one up again on
 * every property access so no value is cached. OrderedDefaultSettings gathers the default setting
 * definitions in a fixed order.
 */
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Enums;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin
{
    internal sealed class Settings
    {
        internal static List<DeviceSetting> OrderedDefaultSettings { get; } = new List<DeviceSetting>
        {
            SettingsDefaults.DefaultBaseUrl,
            SettingsDefaults.DefaultRegistrationNumber,
            SettingsDefaults.DefaultLogin,
            SettingsDefaults.DefaultPassword,
            SettingsDefaults.DefaultPin,
            SettingsDefaults.DefaultReceiptWidth,
            SettingsDefaults.DefaultRequestTimeout,
			SettingsDefaults.DefaultConnectionTimeout,
			SettingsDefaults.DefaultTelemetryCollectorUrl,
			SettingsDefaults.DefaultTelemetryAuthToken,
			SettingsDefaults.DefaultTelemetryCollectMetrics,
			SettingsDefaults.DefaultTelemetryCollectTraces,
			SettingsDefaults.DefaultTelemetryExportInterval,
            SettingsDefaults.DefaultDefaultCalcItemAttributeCode
        };

        private readonly CashRegisterSettings cashRegisterSettings;

        public Settings(CashRegisterSettings cashRegisterSettings)
        {
            this.cashRegisterSettings = cashRegisterSettings;
        }

        public CashRegisterSettings CashRegisterSettings => cashRegisterSettings;
        public string BaseUrl => GetStringSetting(SettingsDefaults.BaseUrlSettingName);
        public string RegistrationNumber => GetStringSetting(SettingsDefaults.RegistrationNumberSettingName);
        public string Login => GetStringSetting(SettingsDefaults.LoginSettingName);
        public string Password => GetStringSetting(SettingsDefaults.PasswordSettingName);
        public string Pin => GetStringSetting(SettingsDefaults.PinSettingName);
        public int ReceiptWidth => GetIntSetting(SettingsDefaults.ReceiptWidthSettingName);
        public int RequestTimeout => GetIntSetting(SettingsDefaults.RequestTimeoutSettingName);
        public int ConnectionTimeout => GetIntSetting(SettingsDefaults.ConnectionTimeoutSettingName);
        public string TelemetryCollectorUrl => GetStringSetting(SettingsDefaults.TelemetryCollectorUrlSettingName);
        public string TelemetryAuthToken => GetStringSetting(SettingsDefaults.TelemetryAuthTokenSettingName);
        public bool TelemetryCollectMetrics => GetBoolSetting(SettingsDefaults.TelemetryCollectMetricsSettingName);
        public bool TelemetryCollectTraces => GetBoolSetting(SettingsDefaults.TelemetryCollectTracesSettingName);
        public int TelemetryExportInterval => GetIntSetting(SettingsDefaults.TelemetryExportIntervalSettingName);
        /// <summary>
        /// Parses the Name of the enum value flagged as default; for example a default named "3"
        /// gives 3, while a missing setting, no default value or a non-numeric name such as "abc"
        /// gives 1.
        /// </summary>
        public int DefaultCalcItemAttributeCode => 
				int.TryParse(GetEnumSetting(SettingsDefaults.DefaultCalcItemAttributeCodeSettingName)?.Name, out var code) ? code : CalcItemAttributeCodes.ServiceCode;

		/// <summary>
		/// Lookups that find nothing return an empty string here, 0 for numbers and false for
		/// booleans, so callers cannot tell a missing setting from one set to those values.
		/// </summary>
		private string GetStringSetting(string name) =>
            GetSetting<DeviceStringSetting>(name)?.Value ?? string.Empty;

        private int GetIntSetting(string name) =>
            (int)(GetSetting<DeviceNumberSetting>(name)?.Value ?? 0);

        private bool GetBoolSetting(string name) =>
            GetSetting<DeviceBooleanSetting>(name)?.Value ?? false;

        private DeviceCustomEnumSettingValue GetEnumSetting(string name) =>
            GetSetting<DeviceCustomEnumSetting>(name)?.Values?.FirstOrDefault(v => v.IsDefault);

        /// <summary>
        /// Takes the first setting whose Name matches exactly and case-sensitively, so later
        /// duplicates are ignored; a match of another setting type makes the cast throw
        /// InvalidCastException, and no match yields null.
        /// </summary>
        private T GetSetting<T>(string name)
            where T : DeviceSetting =>
            (T)CashRegisterSettings.Settings.FirstOrDefault(setting => setting.Name == name);
    }
}
