/*
 * Fans one telemetry operation out to several, forwarding each call to every inner operation in
 * array order. The status calls catch any exception and log a warning, so telemetry errors do not
 * reach the caller. An exception part-way through still skips the remaining operations for that
 * call. Dispose has no such guard.
 */
using System;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry
{
    internal sealed class ComplexTelemetryOperation : ITelemetryOperation
    {
        private readonly ITelemetryOperation[] operations;
        private readonly ILog logger;

        public ComplexTelemetryOperation(ILog logger, params ITelemetryOperation[] operations)
        {
            this.operations = operations;
            this.logger = logger;
        }

        public void Dispose()
        {
            foreach (var operation in operations)
            {
                operation.Dispose();
            }
        }

        public void SetSuccessStatus()
        {
            // With no operations, nothing is written and nothing is logged.
            if (operations.Length == 0) return;

            try
            {
                foreach (var operation in operations)
                {
                    operation.SetSuccessStatus();
                }

                logger.Info("Telemetry was written for operation success");
            }
            catch (Exception ex)
            {
                logger.Warn("Telemetry error (operation.success): " + ex.Message);
            }
        }

        public void SetFailedStatus(Exception exception)
        {
            if (operations.Length == 0) return;

            try
            {
                foreach (var operation in operations)
                {
                    operation.SetFailedStatus(exception);
                }

                logger.Info("Telemetry was written for operation failed");
            }
            catch (Exception ex)
            {
                logger.Warn("Telemetry error (operation.failed): " + ex.Message);
            }
        }
    }
}
