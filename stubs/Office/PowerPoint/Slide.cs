// Stand-in for Microsoft.Office.Interop.PowerPoint: a slide; Export writes a blank image of the slide's size.
namespace Microsoft.Office.Interop.PowerPoint
{
    using System.Drawing;
    using System.Drawing.Imaging;

    public class Slide
    {
        private readonly Presentation _presentation;

        internal Slide(Presentation presentation, string name)
        {
            this._presentation = presentation;
            this.Name = name;
            this.Shapes = new Shapes();
        }

        public string Name { get; set; }

        public int SlideIndex
        {
            get { return this._presentation.Slides.IndexOf(this); }
        }

        public Shapes Shapes { get; private set; }

        public Master Master
        {
            get { return this._presentation.Master; }
        }

        // Makes this slide the current slide of the window when its presentation is the active one.
        public void Select()
        {
            var application = this._presentation.Application;
            if (application.ActivePresentation == this._presentation)
            {
                application.ActiveWindow.View.Slide = this;
            }
        }

        public void Export(string FileName, string FilterName, int ScaleWidth = 0, int ScaleHeight = 0)
        {
            // Points to pixels at 96 dpi, unless a size is given.
            var width = ScaleWidth > 0 ? ScaleWidth : (int)(this.Master.Width * 96 / 72);
            var height = ScaleHeight > 0 ? ScaleHeight : (int)(this.Master.Height * 96 / 72);
            using (var bitmap = new Bitmap(width, height))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                bitmap.Save(FileName, ImageFormat.Jpeg);
            }
        }
    }
}
