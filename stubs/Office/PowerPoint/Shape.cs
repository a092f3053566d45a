// Stand-in for Microsoft.Office.Interop.PowerPoint: a shape of a slide.
namespace Microsoft.Office.Interop.PowerPoint
{
    using Microsoft.Office.Core;

    public class Shape
    {
        public string Name { get; set; }

        public MsoShapeType Type { get; internal set; }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        internal Shapes Parent { get; set; }

        public void Copy()
        {
            // Keeps the live shape, unlike PowerPoint, which copies a snapshot to the system
            // clipboard.
            Office.Clipboard.Shape = this;
        }

        public void Delete()
        {
            this.Parent.Remove(this);
        }

        // The stand-in keeps no selection of shapes.
        public void Select(MsoTriState Replace = MsoTriState.msoTrue)
        {
        }

        internal Shape Clone()
        {
            var shape = (Shape)this.MemberwiseClone();
            shape.Parent = null;
            return shape;
        }
    }
}
