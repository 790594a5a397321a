/*
 * Lists the numeric error codes the fiscal driver server can return, grouped by kind, and maps
 * each code to a localized message. GetMessage looks a code up in that map and returns null for a
 * null or unknown code. Both the method and the map are marked obsolete in favour of the message
 * text that arrives in ApiErrorResponse.
 */
using System.Collections.Generic;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;

#nullable enable
namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api
{
    /// <summary>
    /// Codes are compared as whole ints, so five-digit values such as 40010 have no relation to
    /// four-digit ones such as 4001.
    /// </summary>
    internal static class ApiErrors
    {
        #region Коды ошибок API (4xxx/5xxx).

        /// <summary>
        /// Each constant in this region has an entry in MessagesByCode. A new code needs one too,
        /// or GetMessage returns null for it.
        /// </summary>
        public const int BadRequest = 4000;

        // Ошибки авторизации
        public const int BadCredentials = 4005;
        public const int SamCardNotSet = 4007;
        public const int PinVerificationFailed = 4008;
        public const int SamCardException = 4009;
        public const int SamCardNotEquals = 40010;
        public const int ShiftAlreadyOpened = 40011;
        public const int SamCardConnection = 40012;
        public const int ReauthorizationRequired = 4011;

        // Ошибки доступа
        public const int AccessDenied = 4030;
        public const int UserBlocked = 4032;
        public const int AccessDeniedForInspector = 4033;
        public const int FiscalMemoryAccessDenied = 4037;
        public const int CashRegisterSuspend = 4038;
        public const int CashRegisterBlocked = 4039;
        public const int ShiftIsNotOpenable = 40310;

        // Ошибки соответствия
        public const int CompanyNotFound = 4041;
        public const int DictionaryNotFound = 4042;
        public const int TokenNotFoundByUser = 4043;
        public const int FiscalMemoryNotRegistered = 40415;
        public const int SamCardNotSelected = 40416;
        public const int NotVerifyPin = 40417;

        // Ошибки состояния
        public const int FmNotRegistered = 40914;

        // Ошибки операций
        public const int ShiftException = 40915;
        public const int NotEnoughMoney = 40917;
        public const int ShiftNotOpened = 40918;
        public const int UnableCloseShift = 40919;
        public const int NeedToCloseShift = 40920;

        // Прочие ошибки
        public const int UpgradeRequired = 4260;

        // Ошибки сервера
        public const int EsepServiceNotAvailable = 5002;
        public const int ConnectionTimeout = 5040;

        /// <summary>
        /// Returns null both when errorCode is null and when the code has no entry, so callers need
        /// their own fallback text. For example, GetMessage(4008) gives ErrorPinVerificationFailed,
        /// while GetMessage(4001) gives null because no constant has that value.
        /// </summary>
        [System.Obsolete("Используйте message из ApiErrorResponse напрямую.")]
        public static string? GetMessage(int? errorCode)
        {
            return errorCode.HasValue && MessagesByCode.TryGetValue(errorCode.Value, out var message)
                ? message
                : null;
        }

        /// <summary>
        /// Built with indexer assignments, so a repeated key would silently replace the earlier
        /// message instead of throwing as Add would. Each PluginResources string is read once, when
        /// the class's static fields are initialized, and the map keeps the texts read at that
        /// moment.
        /// </summary>
        [System.Obsolete("Используйте message из ApiErrorResponse напрямую.")]
        private static readonly Dictionary<int, string> MessagesByCode = new Dictionary<int, string>
        {
            [BadRequest] = PluginResources.ErrorBadRequest,
            [BadCredentials] = PluginResources.ErrorBadCredentials,
            [SamCardNotSet] = PluginResources.ErrorSamCardNotSet,
            [PinVerificationFailed] = PluginResources.ErrorPinVerificationFailed,
            [SamCardException] = PluginResources.ErrorSamCardException,
            [SamCardNotEquals] = PluginResources.ErrorSamCardNotEquals,
            [ShiftAlreadyOpened] = PluginResources.ErrorShiftAlreadyOpened,
            [SamCardConnection] = PluginResources.ErrorSamCardConnection,
            [ReauthorizationRequired] = PluginResources.ErrorReauthorizationRequired,
            [AccessDenied] = PluginResources.ErrorAccessDenied,
            [UserBlocked] = PluginResources.ErrorUserBlocked,
            [AccessDeniedForInspector] = PluginResources.ErrorAccessDeniedForInspector,
            [FiscalMemoryAccessDenied] = PluginResources.ErrorFiscalMemoryAccessDenied,
            [CashRegisterSuspend] = PluginResources.ErrorCashRegisterSuspend,
            [CashRegisterBlocked] = PluginResources.ErrorCashRegisterBlocked,
            [ShiftIsNotOpenable] = PluginResources.ErrorShiftIsNotOpenable,
            [CompanyNotFound] = PluginResources.ErrorCompanyNotFound,
            [DictionaryNotFound] = PluginResources.ErrorDictionaryNotFound,
            [TokenNotFoundByUser] = PluginResources.ErrorTokenNotFoundByUser,
            [FiscalMemoryNotRegistered] = PluginResources.ErrorFiscalMemoryNotRegistered,
            [SamCardNotSelected] = PluginResources.ErrorSamCardNotSelected,
            [NotVerifyPin] = PluginResources.ErrorNotVerifyPin,
            [FmNotRegistered] = PluginResources.ErrorFmNotRegistered,
            [ShiftException] = PluginResources.ErrorShiftException,
            [NotEnoughMoney] = PluginResources.ErrorNotEnoughMoney,
            [ShiftNotOpened] = PluginResources.ErrorShiftNotOpened,
            [UnableCloseShift] = PluginResources.ErrorUnableCloseShift,
            [NeedToCloseShift] = PluginResources.ErrorNeedToCloseShift,
            [UpgradeRequired] = PluginResources.ErrorUpgradeRequired,
            [EsepServiceNotAvailable] = PluginResources.ErrorEsepServiceNotAvailable,
            [ConnectionTimeout] = PluginResources.ErrorConnectionTimeout
        };

        #endregion
    }
}
