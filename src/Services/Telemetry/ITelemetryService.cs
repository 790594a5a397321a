/*
 * Telemetry as the device wrapper sees it: set up from the device settings, then record.
 */
using System;
using System.Runtime.CompilerServices;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry;

internal interface ITelemetryService : IDisposable
{
    void Initialize(Settings settings);

    void TrackPluginStarted();

    ITelemetryOperation StartOperation([CallerMemberName] string name = "");
}
