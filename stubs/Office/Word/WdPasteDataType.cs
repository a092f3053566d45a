// Stand-in for Microsoft.Office.Interop.Word: the one paste format the panes use.
namespace Microsoft.Office.Interop.Word
{
    public enum WdPasteDataType
    {
        wdPasteEnhancedMetafile = 9
    }
}
