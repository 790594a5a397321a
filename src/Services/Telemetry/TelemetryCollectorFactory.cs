/*
 * Resolves a collector from the service provider on each Create call; whether that yields a new
 * instance depends on how ITelemetryCollector is registered there.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry;

internal sealed class TelemetryCollectorFactory
{
    private readonly IServiceProvider serviceProvider;

    public TelemetryCollectorFactory(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
    }

    public ITelemetryCollector Create()
    {
        return serviceProvider.GetRequiredService<ITelemetryCollector>();
    }
}
