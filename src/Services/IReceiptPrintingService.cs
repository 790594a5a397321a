/*
 * Prints the fiscal receipt of a registered cheque through the host.
 */
using System;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services
{
    internal interface IReceiptPrintingService
    {
        void Print(Guid deviceId, ChequeTask chequeTask, ReceiptResponse receipt, IOperationService operationService, ILog logger);
    }
}
