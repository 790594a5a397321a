/*
 * Implements IPluginContext by forwarding each call to the static PluginContext host API. It reads
 * the assembly name and version from the assembly that holds Plugin, so callers can depend on the
 * interface rather than on static members.
 */
using System;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services
{
    internal sealed class PluginContextAdapter : IPluginContext
    {
        public int? GetCrmId()
        {
            // The host restaurant is fetched again on every call; nothing is cached.
            return PluginContext.Operations.GetHostRestaurant().CrmId;
        }

        public Guid GetDepartmentId()
        {
            return PluginContext.Operations.GetHostRestaurant().DepartmentId;
        }

        public Guid GetTerminalId()
        {
            return PluginContext.Operations.GetHostTerminal().Id;
        }

        public string GetApplicationVersion()
        {
            return PluginContext.Integration.GetApplicationVersion();
        }

        public string GetAssemblyName()
        {
            return typeof(Plugin).Assembly.GetName().Name;
        }

        public Version GetAssemblyVersion()
        {
            return typeof(Plugin).Assembly.GetName().Version;
        }
    }
}
