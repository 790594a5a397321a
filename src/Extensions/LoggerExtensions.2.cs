using System;
using System.Runtime.CompilerServices;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Extensions;

/// <summary>
/// Logs entry and exit of the calling method, whose name the compiler fills in.
/// </summary>
internal static class LoggerExtensions
{
    /// <summary>
    /// An explicit blank name throws rather than writing an unnamed log line.
    /// </summary>
    public static void MethodStarted(this ILog logger, [CallerMemberName] string methodName = "")
    {
        if (string.IsNullOrWhiteSpace(methodName))
            throw new ArgumentException(nameof(methodName));
        logger.Info(methodName);
    }
    
    public static void MethodFinished(this ILog logger, [CallerMemberName] string methodName = "")
    {
        if (string.IsNullOrWhiteSpace(methodName))
            throw new ArgumentException(nameof(methodName));
        logger.Info(methodName + " - OK");
    }
}
