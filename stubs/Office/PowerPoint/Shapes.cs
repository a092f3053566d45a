// Stand-in for Microsoft.Office.Interop.PowerPoint: the shapes of a slide, numbered from 1.
namespace Microsoft.Office.Interop.PowerPoint
{
    using System.Collections.Generic;
    using System.Drawing;
    using Microsoft.Office.Core;

    public class Shapes
    {
        private readonly List<Shape> _shapes = new List<Shape>();

        public int Count
        {
            get { return this._shapes.Count; }
        }

        public Shape this[int index]
        {
            get { return this._shapes[index - 1]; }
        }

        // Adds a copy of the shape on the clipboard.
        public void PasteSpecial(PpPasteDataType DataType, MsoTriState DisplayAsIcon, string IconFileName, int IconIndex, string IconLabel, MsoTriState Link)
        {
            // All arguments are ignored and nothing is returned here, whereas PowerPoint pastes in
            // the chosen format, as an icon or link if asked, and returns the pasted shapes.
            this.Add(Office.Clipboard.Shape.Clone());
        }

        // Adds a picture shape; a size of -1 takes the picture's own size.
        public Shape AddPicture(string FileName, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width = -1, float Height = -1)
        {
            using (var image = Image.FromFile(FileName))
            {
                return this.Add(new Shape
                {
                    Name = "Picture " + (this._shapes.Count + 1),
                    Type = MsoShapeType.msoPicture,
                    Left = Left,
                    Top = Top,
                    Width = Width < 0 ? image.Width * 72 / image.HorizontalResolution : Width,
                    Height = Height < 0 ? image.Height * 72 / image.VerticalResolution : Height
                });
            }
        }

        internal Shape Add(Shape shape)
        {
            shape.Parent = this;
            this._shapes.Add(shape);
            return shape;
        }

        internal void Remove(Shape shape)
        {
            this._shapes.Remove(shape);
        }
    }
}
