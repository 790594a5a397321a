/*
 * Holds the meter provider, tracer provider and tracer built for one collector initialization.
 * Disposing it shuts down both providers, and Dispose is virtual so that subclasses can release
 * more.
 */
using System;
using OpenTelemetry;
using OpenTelemetry.Logs;
using OpenTelemetry.Metrics;
using OpenTelemetry.Trace;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry;

internal class TelemetryInfrastructure : IDisposable
{
    public MeterProvider MeterProvider { get; set; }
    public TracerProvider TracerProvider { get; set; }
    public Tracer Tracer { get; set; }

    public virtual void Dispose()
    {
        MeterProvider?.Dispose();
        TracerProvider?.Dispose();
    }
}
