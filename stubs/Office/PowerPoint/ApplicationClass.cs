// Stand-in for Microsoft.Office.Interop.PowerPoint: the class that starts PowerPoint.
namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// Starts no PowerPoint, unlike the interop class.
    /// </summary>
    public class ApplicationClass : Application
    {
    }
}
