/*
 * Wraps the collector so that any telemetry exception is logged as a warning and does not reach
 * plugin code. Initialize replaces any existing collector with one from the factory and configures
 * it from Settings. TrackPluginStarted and StartOperation rely on that collector having been set.
 */
using System;
using System.Runtime.CompilerServices;

#nullable enable

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry;

internal sealed class TelemetryService : ITelemetryService
{
    private readonly TelemetryCollectorFactory collectorFactory;
    private readonly IPluginContext pluginContext;
    private readonly ILog logger;
    private ITelemetryCollector? collector;


    public TelemetryService(
        TelemetryCollectorFactory collectorFactory,
        IPluginContext pluginContext,
        ILog logger)
    {
        this.collectorFactory = collectorFactory;
        this.pluginContext = pluginContext;
        this.logger = logger;
    }

    public void Dispose() => collector?.Dispose();

    public void Initialize(Settings settings)
    {
        try
        {
            collector?.Dispose();
            collector = collectorFactory.Create();
            var configuration = TelemetryConfiguration.CreateFrom(
                settings, 
                pluginContext.GetAssemblyName(), 
                pluginContext.GetAssemblyVersion()
            );
            collector.Initialize(configuration);

            logger.Info("Telemetry: initialized successfully.");
        }
        catch (Exception ex)
        {
            logger.WarnFormat("Telemetry: failed to initialize OpenTelemetry: {0}", ex);
        }
    }

    public void TrackPluginStarted()
    {
        try
        {
            // Before Initialize the collector is null, so this throws NullReferenceException,
            // which the catch below logs.
            collector!.TrackPluginStarted();
            logger.Info("Telemetry was written for TrackPluginStarted");
        }
        catch (Exception ex)
        {
            logger.WarnFormat("Telemetry error (plugin.started): {0}", ex.Message);
        }
    }

    /// <summary>
    /// CallerMemberName fills in the calling method's name, so the per-operation counter names
    /// follow the method that started the operation.
    /// </summary>
    public ITelemetryOperation StartOperation([CallerMemberName] string name = "")
    {
        try
        {
            var operation = collector!.StartOperation(name);
            logger.Info("Telemetry operation started");
            return operation;
        }
        catch (Exception ex)
        {
            logger.WarnFormat("Telemetry error (operation.started): {0}", ex.Message);
            // An empty composite is returned so that callers can still set a status on it and
            // dispose it without checking for failure.
            return new ComplexTelemetryOperation(logger, Array.Empty<ITelemetryOperation>());
        }
    }
}
