/*
 * Mutable holder for start and session flags, the last error, registration and fiscal module
 * numbers and the module's expiration date; Plugin registers it as a singleton, so resolving
 * services share one instance.
 */
using System;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin
{
    [UsedImplicitly]
    internal sealed class RuntimeState
    {
        public bool IsStarted { get; set; }
        public bool IsSessionOpened { get; set; }
        public string LastError { get; set; }
        public string RegistrationNumber { get; set; }
        public string FiscalModuleNumber { get; set; }
        public DateTime FmExpirationDate { get; set; }
    }
}
