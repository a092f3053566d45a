// Stand-in for Microsoft.Office.Interop.Word: the Word application, with the add-in macro the panes run.
namespace Microsoft.Office.Interop.Word
{
    using System.Runtime.InteropServices;

    public class Application
    {
        public Application()
        {
            this.Version = "16.0";
            this.Visible = true;
            this.Documents = new Documents(this);
        }

        public string Version { get; set; }

        public bool Visible { get; set; }

        public Documents Documents { get; private set; }

        // The document last opened visible.
        public Document ActiveDocument { get; internal set; }

        public object Run(string MacroName, params object[] args)
        {
            if (MacroName == "InvokeOutOfProc")
            {
                // The panes run in this process.
                return false;
            }

            throw new COMException("The macro cannot be found: " + MacroName);
        }
    }
}
