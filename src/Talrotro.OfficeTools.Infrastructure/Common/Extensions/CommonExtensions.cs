namespace Talrotro.OfficeTools.Infrastructure.Common.Extensions
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Runtime.InteropServices;

    public static class CommonExtensions
    {
        // Writes the exception and the method it was caught in to the log.
        public static void Log(this Exception exception, MethodBase method)
        {
            InfrastructureLogger.SafeWrite(TraceLevel.Error, method.DeclaringType + "." + method.Name + ": " + exception);
        }

        // Releases a COM object; anything else is left alone.
        public static void Release(this object obj)
        {
            if (obj != null && Marshal.IsComObject(obj))
            {
                Marshal.ReleaseComObject(obj);
            }
        }
    }
}
