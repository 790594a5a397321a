/*
 * Counts plugin starts and named operations as OpenTelemetry metrics and, when enabled, records a
 * span for each, exporting through an infrastructure object built by a factory. The constructor
 * creates one Meter and three fixed counters. Initialize must run before anything is recorded:
 * until then configuration is null, both collection flags read false, and every tracking call does
 * nothing. Initialize may be called again; it disposes the previous infrastructure and builds a
 * new one on the same meter. StartOperation bundles a per-name counter pair, the shared success
 * and failure pair and, when traces are on, an open span into one composite operation.
 */
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.Net.Http;
using OpenTelemetry;
using OpenTelemetry.Metrics;
using OpenTelemetry.Exporter;
using OpenTelemetry.Resources;
using OpenTelemetry.Trace;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry;

internal sealed class TelemetryCollector : ITelemetryCollector
{
    /// <summary>
    /// The value for the "data_stream.namespace" resource attribute.
    /// </summary>
    private const string DataStreamNamespace = "fpo-kyrgyzstan";

    private readonly Meter meter;
    private readonly Counter<long> pluginStartedCounter;
    private readonly Counter<long> generalSuccessCounter;
    private readonly Counter<long> generalFailsCounter;
    private readonly HttpClient httpClient;
    private readonly IPluginContext pluginContext;
    private readonly ITelemetryInfrastructureFactory infraFactory;
    private readonly ILog logger;
    private TelemetryConfiguration configuration;
    private TelemetryInfrastructure infrastructure;
    /// <summary>
    /// Per-operation counters keyed by their generated name, created on first use and then reused,
    /// so the meter gets one instrument per name however often an operation starts.
    /// </summary>
    private readonly Dictionary<string, Counter<long>> additionalCounters = new();

    private bool CollectMetrics => configuration?.CollectMetrics ?? false;
    /// <summary>
    /// Traces also need a tracer from the infrastructure, so if the factory leaves Tracer null,
    /// traces stay off even when the configuration enables them.
    /// </summary>
    private bool CollectTraces => (configuration?.CollectTraces ?? false) && infrastructure?.Tracer != null;

    public TelemetryCollector(
        HttpClient httpClient,
        IPluginContext pluginContext,
        ITelemetryInfrastructureFactory infraFactory,
        ILog logger)
    {
        this.httpClient = httpClient;
        this.pluginContext = pluginContext;
        this.infraFactory = infraFactory;
        this.logger = logger;

        // The meter takes the assembly name and version, and every counter created below and in
        // GetOrCreateCounter belongs to it.
        meter = new Meter(
            pluginContext.GetAssemblyName(),
            pluginContext.GetAssemblyVersion().ToString()
        );

        pluginStartedCounter = meter.CreateCounter<long>(
            "fpo-kyrgyzstan.plugin.started",
            description: "Plugin started events"
        );

        generalSuccessCounter = meter.CreateCounter<long>(
            "fpo-kyrgyzstan.plugin.operations.success",
            description: "Successful operations"
        );

        generalFailsCounter = meter.CreateCounter<long>(
            "fpo-kyrgyzstan.plugin.operations.failed",
            description: "Failed operations"
        );
    }

    public void Dispose()
    {
        infrastructure?.Dispose();
        meter.Dispose();
    }

    public void Initialize(TelemetryConfiguration telemetryConfiguration)
    {
        // The old providers are disposed before they are replaced, so a second Initialize does not
        // leave the earlier exporters running beside the new ones.
        infrastructure?.Dispose();

        configuration = telemetryConfiguration;
        var crmId = pluginContext.GetCrmId();
        var departmentId = pluginContext.GetDepartmentId();
        var terminalId = pluginContext.GetTerminalId();
        // The header is passed as a single "key=value" string; with no token it is null and no
        // Authorization header is sent.
        var headers = string.IsNullOrEmpty(configuration.AuthToken) ? null : $"Authorization=Bearer {configuration.AuthToken}";

        var resource = ResourceBuilder
            .CreateDefault()
            .AddService(configuration.ServiceName, serviceVersion: configuration.ServiceVersion)
            .AddAttributes(new Dictionary<string, object>
            {
                ["data_stream.namespace"] = DataStreamNamespace,
                ["braratro.front.version"] = pluginContext.GetApplicationVersion(),
                ["plugin.version"] = configuration.ServiceVersion,
                ["crm.id"] = crmId ?? default,
                ["department.id"] = departmentId.ToString(),
                ["terminal.id"] = terminalId.ToString(),
            });

        infrastructure = infraFactory.Create(meter, resource, configuration, httpClient, headers);
    }

    public void TrackPluginStarted()
    {
        if (CollectMetrics)
            pluginStartedCounter.Add(1);

        if (CollectTraces)
        {
            // The span is disposed at the end of this block, so it only marks the start with an
            // almost zero duration.
            using var span = infrastructure.Tracer.StartActiveSpan("plugin.started", SpanKind.Internal);
        }
    }

    public ITelemetryOperation StartOperation(string name)
    {
        var operations = new List<ITelemetryOperation>();
        
        if (CollectMetrics)
        {
            // Example: the name "PrintReceipt" gives the counters "printreceipt.success" and
            // "printreceipt.failed".
            var operationSuccessCounter = GetOrCreateCounter(GenerateSuccessOperationCounterName(name));
            var operationFailCounter = GetOrCreateCounter(GenerateFailedOperationCounterName(name));
            operations.Add(new MetricsOperation(operationSuccessCounter, operationFailCounter));
            // The general pair is added as well, so every operation also counts toward the
            // plugin-wide success and failure totals.
            operations.Add(new MetricsOperation(generalSuccessCounter, generalFailsCounter));
        }
        
        if (CollectTraces)
        {
            // This span stays open until the returned operation is disposed, so its duration
            // covers the caller's work.
            var span = infrastructure.Tracer.StartActiveSpan("operation.start", SpanKind.Internal);
            span.SetAttribute("operation.name", name);
            operations.Add(new TracesOperation(span));
        }

        // With both flags off the array is empty, and the returned operation records nothing.
        return new ComplexTelemetryOperation(logger, operations.ToArray());
    }

    private static string GenerateSuccessOperationCounterName(string operationName)
    {
        // The lower-casing means that names differing only in case share one counter pair.
        return $"{operationName.ToLower()}.success";
    }

    private static string GenerateFailedOperationCounterName(string operationName)
    {
        return $"{operationName.ToLower()}.failed";
    }

    private Counter<long> GetOrCreateCounter(string counterName)
    {
        if (!additionalCounters.TryGetValue(counterName, out var counter))
        {
            counter = meter.CreateCounter<long>(counterName);
            additionalCounters.Add(counterName, counter);
        }

        return counter;
    }
}
