/*
 * Records plugin starts and operations for the configured exporters.
 */
using System;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry;

internal interface ITelemetryCollector : IDisposable
{
    void Initialize(TelemetryConfiguration telemetryConfiguration);

    void TrackPluginStarted();

    ITelemetryOperation StartOperation(string name);
}
