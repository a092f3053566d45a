// Stand-in for Microsoft.Office.Interop.Word: the wrap types of a shape.
namespace Microsoft.Office.Interop.Word
{
    public enum WdWrapType
    {
        wdWrapSquare = 0,
        wdWrapInline = 7
    }
}
