namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources {
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class PluginResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PluginResources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources.PluginResources", typeof(PluginResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string DeviceStateRunning {
            get {
                return ResourceManager.GetString("DeviceStateRunning", resourceCulture);
            }
        }
        
        internal static string DeviceStateStarting {
            get {
                return ResourceManager.GetString("DeviceStateStarting", resourceCulture);
            }
        }
        
        internal static string DeviceStateStopped {
            get {
                return ResourceManager.GetString("DeviceStateStopped", resourceCulture);
            }
        }
        
        internal static string ErrorAccessDenied {
            get {
                return ResourceManager.GetString("ErrorAccessDenied", resourceCulture);
            }
        }
        
        internal static string ErrorAccessDeniedForInspector {
            get {
                return ResourceManager.GetString("ErrorAccessDeniedForInspector", resourceCulture);
            }
        }
        
        internal static string ErrorBadCredentials {
            get {
                return ResourceManager.GetString("ErrorBadCredentials", resourceCulture);
            }
        }
        
        internal static string ErrorBadRequest {
            get {
                return ResourceManager.GetString("ErrorBadRequest", resourceCulture);
            }
        }
        
        internal static string ErrorBaseUrlEmpty {
            get {
                return ResourceManager.GetString("ErrorBaseUrlEmpty", resourceCulture);
            }
        }
        
        internal static string ErrorBaseUrlInvalid {
            get {
                return ResourceManager.GetString("ErrorBaseUrlInvalid", resourceCulture);
            }
        }
        
        internal static string ErrorCashRegisterBlocked {
            get {
                return ResourceManager.GetString("ErrorCashRegisterBlocked", resourceCulture);
            }
        }
        
        internal static string ErrorCashRegisterSuspend {
            get {
                return ResourceManager.GetString("ErrorCashRegisterSuspend", resourceCulture);
            }
        }
        
        internal static string ErrorCompanyNotFound {
            get {
                return ResourceManager.GetString("ErrorCompanyNotFound", resourceCulture);
            }
        }
        
        internal static string ErrorConnectionTimeout {
            get {
                return ResourceManager.GetString("ErrorConnectionTimeout", resourceCulture);
            }
        }
        
        internal static string ErrorDeserialization {
            get {
                return ResourceManager.GetString("ErrorDeserialization", resourceCulture);
            }
        }
        
        internal static string ErrorDictionaryNotFound {
            get {
                return ResourceManager.GetString("ErrorDictionaryNotFound", resourceCulture);
            }
        }
        
        internal static string ErrorEmptyResponse {
            get {
                return ResourceManager.GetString("ErrorEmptyResponse", resourceCulture);
            }
        }
        
        internal static string ErrorEsepServiceNotAvailable {
            get {
                return ResourceManager.GetString("ErrorEsepServiceNotAvailable", resourceCulture);
            }
        }
        
        internal static string ErrorFiscalMemoryAccessDenied {
            get {
                return ResourceManager.GetString("ErrorFiscalMemoryAccessDenied", resourceCulture);
            }
        }
        
        internal static string ErrorFiscalMemoryNotRegistered {
            get {
                return ResourceManager.GetString("ErrorFiscalMemoryNotRegistered", resourceCulture);
            }
        }
        
        internal static string ErrorFmNotRegistered {
            get {
                return ResourceManager.GetString("ErrorFmNotRegistered", resourceCulture);
            }
        }
        
        internal static string ErrorHttpStatus {
            get {
                return ResourceManager.GetString("ErrorHttpStatus", resourceCulture);
            }
        }
        
        internal static string ErrorNeedToCloseShift {
            get {
                return ResourceManager.GetString("ErrorNeedToCloseShift", resourceCulture);
            }
        }
        
        internal static string ErrorNetwork {
            get {
                return ResourceManager.GetString("ErrorNetwork", resourceCulture);
            }
        }
        
        internal static string ErrorNotEnoughMoney {
            get {
                return ResourceManager.GetString("ErrorNotEnoughMoney", resourceCulture);
            }
        }
        
        internal static string ErrorNotVerifyPin {
            get {
                return ResourceManager.GetString("ErrorNotVerifyPin", resourceCulture);
            }
        }
        
        internal static string ErrorPinVerificationFailed {
            get {
                return ResourceManager.GetString("ErrorPinVerificationFailed", resourceCulture);
            }
        }
        
        internal static string ErrorReauthorizationRequired {
            get {
                return ResourceManager.GetString("ErrorReauthorizationRequired", resourceCulture);
            }
        }
        
        internal static string ErrorRequestTimeoutInvalid {
            get {
                return ResourceManager.GetString("ErrorRequestTimeoutInvalid", resourceCulture);
            }
        }
        
        internal static string ErrorSamCardConnection {
            get {
                return ResourceManager.GetString("ErrorSamCardConnection", resourceCulture);
            }
        }
        
        internal static string ErrorSamCardException {
            get {
                return ResourceManager.GetString("ErrorSamCardException", resourceCulture);
            }
        }
        
        internal static string ErrorSamCardNotEquals {
            get {
                return ResourceManager.GetString("ErrorSamCardNotEquals", resourceCulture);
            }
        }
        
        internal static string ErrorSamCardNotSelected {
            get {
                return ResourceManager.GetString("ErrorSamCardNotSelected", resourceCulture);
            }
        }
        
        internal static string ErrorSamCardNotSet {
            get {
                return ResourceManager.GetString("ErrorSamCardNotSet", resourceCulture);
            }
        }
        
        internal static string ErrorShiftAlreadyOpened {
            get {
                return ResourceManager.GetString("ErrorShiftAlreadyOpened", resourceCulture);
            }
        }
        
        internal static string ErrorShiftException {
            get {
                return ResourceManager.GetString("ErrorShiftException", resourceCulture);
            }
        }
        
        internal static string ErrorShiftIsNotOpenable {
            get {
                return ResourceManager.GetString("ErrorShiftIsNotOpenable", resourceCulture);
            }
        }
        
        internal static string ErrorShiftNotOpened {
            get {
                return ResourceManager.GetString("ErrorShiftNotOpened", resourceCulture);
            }
        }
        
        internal static string ErrorTimeout {
            get {
                return ResourceManager.GetString("ErrorTimeout", resourceCulture);
            }
        }
        
        internal static string ErrorTokenNotFoundByUser {
            get {
                return ResourceManager.GetString("ErrorTokenNotFoundByUser", resourceCulture);
            }
        }
        
        internal static string ErrorUnableCloseShift {
            get {
                return ResourceManager.GetString("ErrorUnableCloseShift", resourceCulture);
            }
        }
        
        internal static string ErrorUnexpected {
            get {
                return ResourceManager.GetString("ErrorUnexpected", resourceCulture);
            }
        }
        
        internal static string ErrorUnknownApiCode {
            get {
                return ResourceManager.GetString("ErrorUnknownApiCode", resourceCulture);
            }
        }
        
        internal static string ErrorUpgradeRequired {
            get {
                return ResourceManager.GetString("ErrorUpgradeRequired", resourceCulture);
            }
        }
        
        internal static string ErrorUserBlocked {
            get {
                return ResourceManager.GetString("ErrorUserBlocked", resourceCulture);
            }
        }
        
        internal static string OfdProtocolVersionLabel {
            get {
                return ResourceManager.GetString("OfdProtocolVersionLabel", resourceCulture);
            }
        }
        
        internal static string PaymentTypeCash {
            get {
                return ResourceManager.GetString("PaymentTypeCash", resourceCulture);
            }
        }
        
        internal static string PaymentTypeCashless {
            get {
                return ResourceManager.GetString("PaymentTypeCashless", resourceCulture);
            }
        }
        
        internal static string PluginName {
            get {
                return ResourceManager.GetString("PluginName", resourceCulture);
            }
        }
        
        internal static string SettingsLabelBaseUrl {
            get {
                return ResourceManager.GetString("SettingsLabelBaseUrl", resourceCulture);
            }
        }
        
        internal static string SettingsLabelConnectionTimeout {
            get {
                return ResourceManager.GetString("SettingsLabelConnectionTimeout", resourceCulture);
            }
        }
        
        internal static string SettingsLabelLogin {
            get {
                return ResourceManager.GetString("SettingsLabelLogin", resourceCulture);
            }
        }
        
        internal static string SettingsLabelPassword {
            get {
                return ResourceManager.GetString("SettingsLabelPassword", resourceCulture);
            }
        }
        
        internal static string SettingsLabelPin {
            get {
                return ResourceManager.GetString("SettingsLabelPin", resourceCulture);
            }
        }
        
        internal static string SettingsLabelReceiptWidth {
            get {
                return ResourceManager.GetString("SettingsLabelReceiptWidth", resourceCulture);
            }
        }
        
        internal static string SettingsLabelRegistrationNumber {
            get {
                return ResourceManager.GetString("SettingsLabelRegistrationNumber", resourceCulture);
            }
        }
        
        internal static string SettingsLabelRequestTimeout {
            get {
                return ResourceManager.GetString("SettingsLabelRequestTimeout", resourceCulture);
            }
        }
    }
}
