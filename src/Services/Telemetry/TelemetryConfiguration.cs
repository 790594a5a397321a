/*
 * Turns plugin Settings and the assembly's name and version into fixed telemetry options. The
 * collector base URL becomes separate metrics and traces endpoints, and the export interval is
 * raised to at least one minute. Instances come only from CreateFrom, because the constructor and
 * setters are private.
 */
using System;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry;

/// <summary>
/// Intermediate DTO class representing initialized configuration for telemetry collector;
/// created from <see cref="Settings"/>.
/// </summary>
internal sealed class TelemetryConfiguration
{
    public string ServiceName { get; private set; }
    public string ServiceVersion { get; private set; }
    public bool CollectMetrics { get; private set; }
    public bool CollectTraces { get; private set; }
    public string TracesEndpoint { get; private set; }
    public string MetricsEndpoint { get; private set; }
    public string AuthToken { get; private set; }

    public TimeSpan ExportInterval {  get; private set; }

    private TelemetryConfiguration()
    {
           
    }

    public static TelemetryConfiguration CreateFrom(Settings settings, string assemblyName, Version assemblyVersion)
    {
        var (metricsEndpoint, tracesEndpoint) = MapEndpoints(settings.TelemetryCollectorUrl);
        var interval = GetCorrectInterval(settings.TelemetryExportInterval);

        return new TelemetryConfiguration()
        {
            ServiceName = assemblyName,
            ServiceVersion = assemblyVersion.ToString(),
            AuthToken = settings.TelemetryAuthToken,
            CollectMetrics = settings.TelemetryCollectMetrics,
            CollectTraces = settings.TelemetryCollectTraces,
            MetricsEndpoint = metricsEndpoint,
            TracesEndpoint = tracesEndpoint,
            ExportInterval = interval,
        };
    }

    private static TimeSpan GetCorrectInterval(int minutes)
    {
        // Example: a setting of 0 or -5 becomes 1 minute, while 10 stays 10 minutes.
        return TimeSpan.FromMinutes(Math.Max(1, minutes));
    }
    
    private static (string metrics, string traces) MapEndpoints(string endpointUrl)
    {
        // Trailing slashes are trimmed so that a base ending in '/' yields ".../v1/metrics" rather
        // than "...//v1/metrics".
        var baseUrl = endpointUrl?.TrimEnd('/') ?? string.Empty;

        // A null, empty or slash-only URL yields two empty endpoints instead of relative paths.
        if (string.IsNullOrEmpty(baseUrl))
            return (string.Empty, string.Empty);

        var metricsEndpoint = $"{baseUrl}/v1/metrics";
        var tracesEndpoint = $"{baseUrl}/v1/traces";

        return (metricsEndpoint, tracesEndpoint);
    }
}
