// Stand-in for Microsoft.Office.Interop.Word: a shape of a document.
namespace Microsoft.Office.Interop.Word
{
    public class ShapeRange
    {
        public ShapeRange()
        {
            this.WrapFormat = new WrapFormat { Type = WdWrapType.wdWrapSquare };
        }

        public string Name { get; set; }

        public WrapFormat WrapFormat { get; private set; }
    }
}
