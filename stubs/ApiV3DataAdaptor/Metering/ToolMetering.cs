// Stand-in for the OfficeTools usage metering service: writes a trace line, calls no server.
namespace ApiV3DataAdaptor.Metering
{
    using System.Diagnostics;

    public static class ToolMetering
    {
        public static void MeterPowerToolsFeature(string featureName)
        {
            Trace.WriteLine("Feature used: " + featureName, "Metering");
        }
    }
}
