/*
 * Records an operation's outcome as a metric: success adds one to the success counter and failure
 * adds one to the fails counter. The exception itself is not recorded. Dispose does nothing.
 */
using System;
using System.Diagnostics.Metrics;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry
{
    internal sealed class MetricsOperation : ITelemetryOperation
    {
        private readonly Counter<long> successCounter;
        private readonly Counter<long> failsCounter;

        public MetricsOperation(Counter<long> successCounter, Counter<long> failsCounter)
        {
            this.successCounter = successCounter;
            this.failsCounter = failsCounter;
        }

        public void Dispose()
        {
        }

        public void SetSuccessStatus()
        {
            // Added without tags, so the counts are not split by any attribute.
            successCounter.Add(1);
        }

        public void SetFailedStatus(Exception exception)
        {
            failsCounter.Add(1);
        }
    }
}
