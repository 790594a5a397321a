/*
 * The host and assembly facts that telemetry reads, behind an interface.
 */
using System;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services
{
    internal interface IPluginContext
    {
        int? GetCrmId();

        Guid GetDepartmentId();

        Guid GetTerminalId();

        string GetApplicationVersion();

        string GetAssemblyName();

        Version GetAssemblyVersion();
    }
}
