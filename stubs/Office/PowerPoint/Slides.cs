// Stand-in for Microsoft.Office.Interop.PowerPoint: the slides of a presentation, numbered from 1.
namespace Microsoft.Office.Interop.PowerPoint
{
    using System.Collections.Generic;

    public class Slides
    {
        private readonly Presentation _presentation;
        private readonly List<Slide> _slides = new List<Slide>();

        internal Slides(Presentation presentation)
        {
            this._presentation = presentation;
        }

        public int Count
        {
            get { return this._slides.Count; }
        }

        public Slide this[int index]
        {
            get { return this._slides[index - 1]; }
        }

        /// <summary>
        /// Layout is ignored in this stub, whereas PowerPoint applies the given layout to the new
        /// slide.
        /// </summary>
        public Slide Add(int Index, PpSlideLayout Layout)
        {
            var slide = new Slide(this._presentation, "Slide" + (this._slides.Count + 1));
            this._slides.Insert(Index - 1, slide);
            return slide;
        }

        // Inserts a copy of a slide, with its shapes, at an index.
        internal Slide Insert(int index, Slide source)
        {
            var slide = this.Add(index, PpSlideLayout.ppLayoutBlank);
            for (var i = 1; i <= source.Shapes.Count; i++)
            {
                slide.Shapes.Add(source.Shapes[i].Clone());
            }

            return slide;
        }

        internal int IndexOf(Slide slide)
        {
            return this._slides.IndexOf(slide) + 1;
        }
    }
}
