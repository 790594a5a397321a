/*
 * Adapts one span to the operation interface. Success or failure adds an event and sets the span
 * status, failure also attaches the exception's message and stack trace, and Dispose ends the
 * span.
 */
using OpenTelemetry.Trace;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry;

internal sealed class TracesOperation : ITelemetryOperation
{
    private readonly TelemetrySpan span;

    public TracesOperation(TelemetrySpan span)
    {
        this.span = span;
    }

    public void Dispose()
    {
        span.Dispose();
    }

    public void SetSuccessStatus()
    {
        span.AddEvent("operation.success");
        span.SetStatus(Status.Ok);
    }

    public void SetFailedStatus(System.Exception exception)
    {
        span.AddEvent("operation.failed");
        span.SetAttribute("error.message", exception.Message);
        span.SetAttribute("error.stackTrace", exception.StackTrace);
        span.SetStatus(Status.Error);
    }
}
