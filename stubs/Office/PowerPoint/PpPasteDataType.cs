// Stand-in for Microsoft.Office.Interop.PowerPoint: the one paste format the panes use.
namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpPasteDataType
    {
        ppPasteEnhancedMetafile = 2
    }
}
