using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin;

/// <summary>
/// Default values, labels and limits for every device setting; the Name constants are the keys the
/// settings are looked up by, so renaming one orphans stored values.
/// </summary>
internal static class SettingsDefaults
{
    public const string BaseUrlSettingName = "BaseUrl";
    public const string RegistrationNumberSettingName = "RegistrationNumber";
    public const string LoginSettingName = "Login";
    public const string PasswordSettingName = "Password";
    public const string PinSettingName = "Pin";
    public const string ReceiptWidthSettingName = "ReceiptWidth";
    public const string RequestTimeoutSettingName = "RequestTimeout";
    public const string ConnectionTimeoutSettingName = "ConnectionTimeout";

    /// <summary>
    /// Points at a local service by default; ApiClient rejects a blank value, so this must stay
    /// non-empty for a fresh device to start.
    /// </summary>
    public static readonly DeviceStringSetting DefaultBaseUrl = new()
    {
        Name = BaseUrlSettingName,
        Label = PluginResources.SettingsLabelBaseUrl,
        Value = "http://localhost:8080",
        MaxLength = 512
    };

    /// <summary>
    /// Empty by default and sent as-is in the PIN check, so verification cannot succeed until it is
    /// filled in.
    /// </summary>
    public static readonly DeviceStringSetting DefaultRegistrationNumber = new()
    {
        Name = RegistrationNumberSettingName,
        Label = PluginResources.SettingsLabelRegistrationNumber,
        Value = string.Empty,
        MaxLength = 16
    };

    public static readonly DeviceStringSetting DefaultLogin = new()
    {
        Name = LoginSettingName,
        Label = PluginResources.SettingsLabelLogin,
        Value = string.Empty,
        MaxLength = 255
    };

    public static readonly DeviceStringSetting DefaultPassword = new()
    {
        Name = PasswordSettingName,
        Label = PluginResources.SettingsLabelPassword,
        Value = string.Empty,
        MaxLength = 255
    };

    /// <summary>
    /// At most five characters; it is sent with the registration number to driver/verify-pin.
    /// </summary>
    public static readonly DeviceStringSetting DefaultPin = new()
    {
        Name = PinSettingName,
        Label = PluginResources.SettingsLabelPin,
        Value = string.Empty,
        MaxLength = 5
    };

    /// <summary>
    /// Sent as the WIDTH-RECEIPT header on every document request (shift open and close, X-report,
    /// deposit, withdraw, receipt); kept an integer within 100 to 1000.
    /// </summary>
    public static readonly DeviceNumberSetting DefaultReceiptWidth = new()
    {
        Name = ReceiptWidthSettingName,
        Label = PluginResources.SettingsLabelReceiptWidth,
        Value = 384m,
        MinValue = 100m,
        MaxValue = 1000m,
        SettingKind = DeviceNumberSettingKind.Integer
    };

    /// <summary>
    /// Whole seconds, 5 to 120; ApiClient logs it as seconds when settings are applied.
    /// </summary>
    public static readonly DeviceNumberSetting DefaultRequestTimeout = new()
    {
        Name = RequestTimeoutSettingName,
        Label = PluginResources.SettingsLabelRequestTimeout,
        Value = 30m,
        MinValue = 5m,
        MaxValue = 120m,
        SettingKind = DeviceNumberSettingKind.Integer
    };

    /// <summary>
    /// Whole seconds, 3 to 60, kept separate from the request timeout.
    /// </summary>
    public static readonly DeviceNumberSetting DefaultConnectionTimeout = new
        ()
        {
            Name = ConnectionTimeoutSettingName,
            Label = PluginResources.SettingsLabelConnectionTimeout,
            Value = 10m,
            MinValue = 3m,
            MaxValue = 60m,
            SettingKind = DeviceNumberSettingKind.Integer
        };
}
