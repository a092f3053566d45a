// Stand-in for Microsoft.Office.Interop.PowerPoint: the PowerPoint application, with the add-in macros the panes run.
namespace Microsoft.Office.Interop.PowerPoint
{
    using System.Runtime.InteropServices;
    using Microsoft.Office.Core;

    public class Application
    {
        public Application()
        {
            this.Version = "16.0";
            this.Visible = MsoTriState.msoTrue;
            this.Presentations = new Presentations(this);
            this.ActiveWindow = new DocumentWindow();
        }

        public string Version { get; set; }

        public MsoTriState Visible { get; set; }

        public Presentations Presentations { get; private set; }

        // The presentation last opened or added with a window.
        public Presentation ActivePresentation { get; internal set; }

        public DocumentWindow ActiveWindow { get; private set; }

        public object Run(string MacroName, params object[] safeArrayOfParams)
        {
            switch (MacroName)
            {
                case "InvokeOutOfProc":
                    // The panes run in this process.
                    return false;

                case "InsertSlideWithMaster":
                    // (path, -1, "", index): copies slide index of that file after the current slide.
                    var source = this.Presentations.Open((string)safeArrayOfParams[0], MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
                    try
                    {
                        var current = (Slide)this.ActiveWindow.View.Slide;
                        return this.ActivePresentation.Slides.Insert(current.SlideIndex + 1, source.Slides[(int)safeArrayOfParams[3]]);
                    }
                    finally
                    {
                        source.Close();
                    }

                default:
                    throw new COMException("The macro cannot be found: " + MacroName);
            }
        }
    }
}
