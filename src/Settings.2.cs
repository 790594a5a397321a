using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin
{
    /// <summary>
    /// Values are read from the wrapped settings on every access, never cached.
    /// </summary>
    sealed class Settings(CashRegisterSettings cashRegisterSettings)
    {
        public CashRegisterSettings CashRegisterSettings { get; } = cashRegisterSettings;

        /// <summary>
        /// Each property name is the lookup key, so renaming a property changes which setting it
        /// reads.
        /// </summary>
        public string BaseUrl => GetStringSetting(nameof(BaseUrl));

        public string RegistrationNumber => GetStringSetting(nameof(RegistrationNumber));

        public string Login => GetStringSetting(nameof(Login));

        public string Password => GetStringSetting(nameof(Password));

        public string Pin => GetStringSetting(nameof(Pin));

        public int ReceiptWidth => GetIntSetting(nameof(ReceiptWidth));

        public int RequestTimeout => GetIntSetting(nameof(RequestTimeout));

        public int ConnectionTimeout => GetIntSetting(nameof(ConnectionTimeout));

        private string GetStringSetting(string name)
        {
            var setting = GetSetting<DeviceStringSetting>(name);
            // A missing setting or a null value gives an empty string.
            return setting?.Value ?? string.Empty;
        }

        private int GetIntSetting(string name)
        {
            var setting = GetSetting<DeviceNumberSetting>(name);
            // A missing setting gives 0; the cast drops any fraction, so 2.9 becomes 2.
            return (int)(setting?.Value ?? 0);
        }

        private T GetSetting<T>(string name) where T : DeviceSetting
        {
            // The first setting with this name wins; if it has another setting type, the cast
            // throws InvalidCastException.
            return (T)CashRegisterSettings.Settings.FirstOrDefault(setting => setting.Name == name);
        }

        /// <summary>
        /// The factory passes this list as its defaults, in this order.
        /// </summary>
        internal static List<DeviceSetting> OrderedDefaultSettings { get; } =
        [
            SettingsDefaults.DefaultBaseUrl,
            SettingsDefaults.DefaultRegistrationNumber,
            SettingsDefaults.DefaultLogin,
            SettingsDefaults.DefaultPassword,
            SettingsDefaults.DefaultPin,
            SettingsDefaults.DefaultReceiptWidth,
            SettingsDefaults.DefaultRequestTimeout,
            SettingsDefaults.DefaultConnectionTimeout,
        ];
    }
}
