// Stand-in for Microsoft.Office.Interop.PowerPoint: the one layout the panes add slides with.
namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSlideLayout
    {
        ppLayoutBlank = 12
    }
}
