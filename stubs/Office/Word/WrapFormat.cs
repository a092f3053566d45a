// Stand-in for Microsoft.Office.Interop.Word: how text wraps around a shape.
namespace Microsoft.Office.Interop.Word
{
    public class WrapFormat
    {
        public WdWrapType Type { get; set; }
    }
}
