// Stand-in for Microsoft.Office.Interop.PowerPoint: the window of the active presentation.
namespace Microsoft.Office.Interop.PowerPoint
{
    public class DocumentWindow
    {
        public DocumentWindow()
        {
            this.View = new View();
        }

        public View View { get; private set; }
    }
}
