// Stand-in for Microsoft.Office.Interop.Word: the shapes of a document.
namespace Microsoft.Office.Interop.Word
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;

    public class Shapes
    {
        private readonly List<ShapeRange> _shapes = new List<ShapeRange>();

        // Adds a picture, floating over the text.
        public ShapeRange AddPicture(string FileName, object LinkToFile = null, object SaveWithDocument = null, object Left = null, object Top = null)
        {
            // Unlike Word, this stub ignores Left and Top, which position the picture.
            using (Image.FromFile(FileName))
            {
                return this.Add(Path.GetFileName(FileName));
            }
        }

        internal ShapeRange Add(string name)
        {
            var shape = new ShapeRange { Name = name };
            this._shapes.Add(shape);
            return shape;
        }
    }
}
