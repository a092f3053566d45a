// Stand-in for Microsoft.Office.Interop.Word: the window of a document.
namespace Microsoft.Office.Interop.Word
{
    public class Window
    {
        internal Window(Shapes shapes)
        {
            this.Selection = new Selection(shapes);
        }

        public Selection Selection { get; private set; }
    }
}
