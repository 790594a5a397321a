/*
 * One timed operation; its status is set once and disposing it ends it.
 */
using System;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry;

internal interface ITelemetryOperation : IDisposable
{
    void SetSuccessStatus();

    void SetFailedStatus(Exception exception);
}
