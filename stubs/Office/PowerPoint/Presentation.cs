// Stand-in for Microsoft.Office.Interop.PowerPoint: an open presentation.
namespace Microsoft.Office.Interop.PowerPoint
{
    public class Presentation
    {
        private readonly Presentations _presentations;

        internal Presentation(Presentations presentations, float width, float height)
        {
            this._presentations = presentations;
            this.Master = new Master { Width = width, Height = height };
            this.Slides = new Slides(this);
        }

        public Slides Slides { get; private set; }

        /// <summary>
        /// Internal here; the interop Presentation exposes its master through SlideMaster instead.
        /// </summary>
        internal Master Master { get; private set; }

        internal Application Application
        {
            get { return this._presentations.Application; }
        }

        public void Close()
        {
            this._presentations.Remove(this);
        }
    }
}
