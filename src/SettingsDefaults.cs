/*
 * Defines the default device settings the plugin exposes: service connection, credentials, receipt
 * width, timeouts, telemetry switches and default item type. Each setting pairs a public name
 * constant with a static readonly setting object. That object holds a resource label, a default
 * value and limits such as maximum length or a numeric range. Every default object takes its Name
 * from the matching constant, so the key and the setting cannot drift apart.
 */
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Enums;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;
using System.Collections.Generic;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin
{
    internal static class SettingsDefaults
    {
        /// <summary>
        /// Setting keys. Changing a string here changes the Name of the matching default below, so
        /// anything keyed by the old string would no longer match.
        /// </summary>
        public const string BaseUrlSettingName = "BaseUrl";
        public const string RegistrationNumberSettingName = "RegistrationNumber";
        public const string LoginSettingName = "Login";
        public const string PasswordSettingName = "Password";
        public const string PinSettingName = "Pin";
        public const string ReceiptWidthSettingName = "ReceiptWidth";
        public const string RequestTimeoutSettingName = "RequestTimeout";
        public const string ConnectionTimeoutSettingName = "ConnectionTimeout";
        public const string TelemetryCollectorUrlSettingName = "TelemetryCollectorUrl";
        public const string TelemetryAuthTokenSettingName = "TelemetryAuthToken";
        public const string TelemetryCollectMetricsSettingName = "TelemetryCollectMetrics";
        public const string TelemetryCollectTracesSettingName = "TelemetryCollectTraces";
        public const string TelemetryExportIntervalSettingName = "TelemetryExportInterval";
        public const string DefaultCalcItemAttributeCodeSettingName = "DefaultCalcItemAttributeCode";

        /// <summary>
        /// Service address default. MaxLength caps the editable text at 512 characters.
        /// </summary>
        public static readonly DeviceStringSetting DefaultBaseUrl = new DeviceStringSetting
        {
            Name = BaseUrlSettingName,
            Label = PluginResources.SettingsLabelBaseUrl,
            Value = "http://localhost:8080",
            MaxLength = 512
        };

        /// <summary>
        /// Registration number and credentials default to empty strings rather than null, so they
        /// start blank until configured. The registration number is capped at 16 characters.
        /// </summary>
        public static readonly DeviceStringSetting DefaultRegistrationNumber = new DeviceStringSetting
        {
            Name = RegistrationNumberSettingName,
            Label = PluginResources.SettingsLabelRegistrationNumber,
            Value = string.Empty,
            MaxLength = 16
        };

        public static readonly DeviceStringSetting DefaultLogin = new DeviceStringSetting
        {
            Name = LoginSettingName,
            Label = PluginResources.SettingsLabelLogin,
            Value = string.Empty,
            MaxLength = 255
        };

        public static readonly DeviceStringSetting DefaultPassword = new DeviceStringSetting
        {
            Name = PasswordSettingName,
            Label = PluginResources.SettingsLabelPassword,
            Value = string.Empty,
            MaxLength = 255
        };

        /// <summary>
        /// The PIN is limited to 5 characters, far shorter than the 255 allowed for login and
        /// password.
        /// </summary>
        public static readonly DeviceStringSetting DefaultPin = new DeviceStringSetting
        {
            Name = PinSettingName,
            Label = PluginResources.SettingsLabelPin,
            Value = string.Empty,
            MaxLength = 5
        };

        /// <summary>
        /// Integer setting that defaults to 384 and is bounded to 100 through 1000. The unit is not
        /// stated here.
        /// </summary>
        public static readonly DeviceNumberSetting DefaultReceiptWidth = new DeviceNumberSetting
        {
            Name = ReceiptWidthSettingName,
            Label = PluginResources.SettingsLabelReceiptWidth,
            Value = 384m,
            MinValue = 100m,
            MaxValue = 1000m,
            SettingKind = DeviceNumberSettingKind.Integer
        };

        /// <summary>
        /// Request timeout is an integer with default 30, allowed from 5 to 120.
        /// </summary>
        public static readonly DeviceNumberSetting DefaultRequestTimeout = new DeviceNumberSetting
        {
            Name = RequestTimeoutSettingName,
            Label = PluginResources.SettingsLabelRequestTimeout,
            Value = 30m,
            MinValue = 5m,
            MaxValue = 120m,
            SettingKind = DeviceNumberSettingKind.Integer
        };

        /// <summary>
        /// Connection timeout uses a narrower range, 3 to 60, with default 10. The defaults
        /// therefore give connection a smaller limit than the whole request.
        /// </summary>
        public static readonly DeviceNumberSetting DefaultConnectionTimeout = new DeviceNumberSetting
        {
            Name = ConnectionTimeoutSettingName,
            Label = PluginResources.SettingsLabelConnectionTimeout,
            Value = 10m,
            MinValue = 3m,
            MaxValue = 60m,
            SettingKind = DeviceNumberSettingKind.Integer
        };

        /// <summary>
        /// Telemetry collector address default, allowing up to 2000 characters.
        /// </summary>
        public static readonly DeviceStringSetting DefaultTelemetryCollectorUrl = new DeviceStringSetting
        {
            Name = TelemetryCollectorUrlSettingName,
            Label = PluginResources.TelemetryCollectorUrl,
            MaxLength = 2000,
            Value = "https://telemetry.collector.example"
        };

        /// <summary>
        /// Unlike the credential settings, the token defaults to null rather than an empty string.
        /// </summary>
        public static readonly DeviceStringSetting DefaultTelemetryAuthToken = new DeviceStringSetting
        {
            Name = TelemetryAuthTokenSettingName,
            Label = PluginResources.TelemetryAuthToken,
            MaxLength = 2000,
            Value = null
        };

        /// <summary>
        /// Metrics collection starts enabled, while trace collection below starts disabled.
        /// </summary>
        public static readonly DeviceBooleanSetting DefaultTelemetryCollectMetrics = new DeviceBooleanSetting
        {
            Name = TelemetryCollectMetricsSettingName,
            Label = PluginResources.TelemetryCollectMetrics,
            Value = true
        };

        public static readonly DeviceBooleanSetting DefaultTelemetryCollectTraces = new DeviceBooleanSetting
        {
            Name = TelemetryCollectTracesSettingName,
            Label = PluginResources.TelemetryCollectTraces,
            Value = false
        };

        /// <summary>
        /// Integer from 1 to 1440 with default 60. MinValue of 1 rules out zero.
        /// </summary>
        public static readonly DeviceNumberSetting DefaultTelemetryExportInterval = new DeviceNumberSetting
        {
            Name = TelemetryExportIntervalSettingName,
            Label = PluginResources.TelemetryExportInterval,
            MinValue = 1m,
            MaxValue = 1440m,
            SettingKind = DeviceNumberSettingKind.Integer,
            Value = 60m
        };

        /// <summary>
        /// Custom enum list with two choices keyed "0" and "1". Only the second, labelled as a
        /// service, carries IsDefault, so service is preselected rather than product. The list
        /// capacity of 2 matches the two entries.
        /// </summary>
        public static readonly DeviceCustomEnumSetting DefaultDefaultCalcItemAttributeCode = new DeviceCustomEnumSetting
        {
            Name = DefaultCalcItemAttributeCodeSettingName,
            Label = PluginResources.SettingsLabelDefaultCalcItemAttributeCode,
            IsList = true,
            Values = new List<DeviceCustomEnumSettingValue>(2)
            {
                new DeviceCustomEnumSettingValue(CalcItemAttributeCodes.Product, PluginResources.CalcItemAttributeProduct),
                new DeviceCustomEnumSettingValue(CalcItemAttributeCodes.Service, PluginResources.CalcItemAttributeService)
                {
                    IsDefault = true
                }
            }
        };
    }
}
