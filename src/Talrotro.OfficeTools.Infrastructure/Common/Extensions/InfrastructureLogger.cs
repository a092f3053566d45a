namespace Talrotro.OfficeTools.Infrastructure.Common.Extensions
{
    using System.Diagnostics;

    public static class InfrastructureLogger
    {
        // Writes a trace line; a failing listener is ignored.
        public static void SafeWrite(TraceLevel level, string message)
        {
            try
            {
                Trace.WriteLine(message, level.ToString());
            }
            catch
            {
            }
        }
    }
}
