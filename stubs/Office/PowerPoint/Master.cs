// Stand-in for Microsoft.Office.Interop.PowerPoint: the slide master, which gives the slide size in points.
namespace Microsoft.Office.Interop.PowerPoint
{
    public class Master
    {
        public float Width { get; internal set; }

        public float Height { get; internal set; }
    }
}
