/*
 * Builds the exporting providers for one collector initialization.
 */
using System.Diagnostics.Metrics;
using System.Net.Http;
using OpenTelemetry.Resources;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry;

internal interface ITelemetryInfrastructureFactory
{
    /// <summary>
    /// Takes the meter, resource builder, configuration, HTTP client and authorization header text,
    /// and returns all the built exporting parts in one object.
    /// </summary>
    TelemetryInfrastructure Create(Meter meter, ResourceBuilder resourceBuilder, TelemetryConfiguration configuration, HttpClient httpClient, string authHeader);
}
