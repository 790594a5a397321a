/*
 * Builds the OpenTelemetry providers from configuration. It can create a meter provider for the
 * given Meter, a tracer provider for an activity source with the same name, or both. Each exports
 * OTLP over HTTP protobuf through the shared HttpClient. A part whose flag is off stays null, so
 * callers must handle a null MeterProvider, TracerProvider or Tracer.
 */
using System;
using System.Diagnostics.Metrics;
using System.Net.Http;
using OpenTelemetry;
using OpenTelemetry.Exporter;
using OpenTelemetry.Metrics;
using OpenTelemetry.Resources;
using OpenTelemetry.Trace;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry
{
    internal sealed class OtlpTelemetryInfrastructureFactory : ITelemetryInfrastructureFactory
    {
        public TelemetryInfrastructure Create(Meter meter, ResourceBuilder resourceBuilder, TelemetryConfiguration configuration, HttpClient httpClient, string authHeader)
        {
            MeterProvider meterProvider = null;
            TracerProvider tracerProvider = null;
            Tracer tracer = null;
            if (configuration.CollectMetrics)
            {
                meterProvider = Sdk.CreateMeterProviderBuilder()
                    .AddMeter(meter.Name)
                    .SetResourceBuilder(resourceBuilder)
                    .AddOtlpExporter((exporterOptions, readerOptions) =>
                    {
                        // A null header keeps the exporter's default headers; otherwise the string
                        // is used as the exporter's header list.
                        if (authHeader != null) exporterOptions.Headers = authHeader;
                        // An invalid endpoint string makes new Uri throw while the exporter is
                        // being configured.
                        exporterOptions.Endpoint = new Uri(configuration.MetricsEndpoint);
                        exporterOptions.Protocol = OtlpExportProtocol.HttpProtobuf;
                        // Both exporters reuse the caller's HttpClient instead of creating their
                        // own.
                        exporterOptions.HttpClientFactory = () => httpClient;
                        // With delta temporality, each export carries only the change since the
                        // previous one. For example, counter adds of 3 and then 2 in two intervals
                        // are sent as 3 and 2, not 3 and 5.
                        readerOptions.TemporalityPreference = MetricReaderTemporalityPreference.Delta;
                        // The TimeSpan becomes whole milliseconds, for example 1.5 s → 1500.
                        readerOptions.PeriodicExportingMetricReaderOptions.ExportIntervalMilliseconds = (int)configuration.ExportInterval.TotalMilliseconds;
                    })
                    .Build();
            }

            if (configuration.CollectTraces)
            {
                tracerProvider = Sdk.CreateTracerProviderBuilder()
                    .AddSource(meter.Name)
                    .SetResourceBuilder(resourceBuilder)
                    .SetSampler(new AlwaysOnSampler())
                    .AddOtlpExporter(options =>
                    {
                        if (authHeader != null) options.Headers = authHeader;
                        options.Endpoint = new Uri(configuration.TracesEndpoint);
                        options.Protocol = OtlpExportProtocol.HttpProtobuf;
                        options.HttpClientFactory = () => httpClient;
                    })
                    .Build();

                // The tracer takes the meter's name and version.
                tracer = tracerProvider.GetTracer(meter.Name, meter.Version);
            }

            return new TelemetryInfrastructure
            {
                MeterProvider = meterProvider,
                TracerProvider = tracerProvider,
                Tracer = tracer
            };
        }
    }
}
