// Stand-in for Microsoft.Office.Interop.Word: the selection of a window; PasteSpecial places the
// shape on the clipboard in the document and selects it.
namespace Microsoft.Office.Interop.Word
{
    public class Selection
    {
        private readonly Shapes _shapes;

        internal Selection(Shapes shapes)
        {
            this._shapes = shapes;
        }

        public ShapeRange ShapeRange { get; private set; }

        public void PasteSpecial(ref object IconIndex, ref object Link, ref object Placement, ref object DisplayAsIcon, ref object DataType, ref object IconFileName, ref object IconLabel)
        {
            this.ShapeRange = this._shapes.Add(Office.Clipboard.Shape.Name);
        }
    }
}
