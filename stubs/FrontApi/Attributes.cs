// Stand-in for the host SDK's attributes: only the ones the plug-in uses.
using System;

namespace Brarovo.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute(int moduleId) : Attribute
    {
        public int ModuleId { get; } = moduleId;
    }
}

namespace Brarovo.Front.Api.Attributes.JetBrains
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
    }
}

namespace Brarovo.Front.Api.Exceptions
{
    public class DeviceException(string message) : Exception(message);

    public sealed class DeviceNotStartedException(string message) : DeviceException(message);

    public sealed class LicenseRestrictionException(string message) : Exception(message);

    public sealed class PaymentSystemRegistrationException(string message) : Exception(message);
}
