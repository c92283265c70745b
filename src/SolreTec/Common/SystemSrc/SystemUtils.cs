/*
 * Maps the running operating system to ESystemType using the .NET OperatingSystem checks, in the
 * order Windows, Linux, macOS; any other system gives Undefined.
 */
using System;

namespace SolreTec.Common.SystemSrc
{
    public enum ESystemType
    {
        Undefined,
        Win,
        Lin,
        Mac,
        N200
    }

    public static class SystemUtils
    {
        public static ESystemType GetSystemType()
        {
            if (OperatingSystem.IsWindows())
                return ESystemType.Win;
            if (OperatingSystem.IsLinux())
                return ESystemType.Lin;
            if (OperatingSystem.IsMacOS())
                return ESystemType.Mac;
            return ESystemType.Undefined;
        }
    }
}
