// Stand-in for Microsoft.Office.Interop.PowerPoint: the view of a window, with its current slide.
namespace Microsoft.Office.Interop.PowerPoint
{
    public class View
    {
        public object Slide { get; internal set; }
    }
}
