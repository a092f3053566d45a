// Stand-in for Microsoft.Office.Interop.PowerPoint: the open presentations; Open reads a .pptx file's
// slides, their top-level shapes and the slide size.
namespace Microsoft.Office.Interop.PowerPoint
{
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;
    using Microsoft.Office.Core;

    public class Presentations
    {
        private const float EmuPerPoint = 12700f;
        private static readonly XNamespace p = "http://schemas.openxmlformats.org/presentationml/2006/main";
        private static readonly XNamespace a = "http://schemas.openxmlformats.org/drawingml/2006/main";

        private readonly List<Presentation> _presentations = new List<Presentation>();

        internal Presentations(Application application)
        {
            this.Application = application;
        }

        internal Application Application { get; private set; }

        public int Count
        {
            get { return this._presentations.Count; }
        }

        public Presentation Add(MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            // A new presentation is 16:9, 960 x 540 points.
            return this.Show(new Presentation(this, 960, 540), WithWindow);
        }

        /// <summary>
        /// ReadOnly and Untitled are ignored in this stub, and only the zip-based .pptx format can
        /// be read. PowerPoint honours both flags and also opens other formats.
        /// </summary>
        public Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse, MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            using (var zip = new ZipArchive(File.OpenRead(FileName)))
            {
                var size = Read(zip, "ppt/presentation.xml").Descendants(p + "sldSz").First();
                var presentation = new Presentation(this, Points(size, "cx"), Points(size, "cy"));

                var slideParts = zip.Entries
                    .Select(entry => Regex.Match(entry.FullName, @"^ppt/slides/slide(\d+)\.xml$"))
                    .Where(match => match.Success)
                    .OrderBy(match => int.Parse(match.Groups[1].Value));
                foreach (var slidePart in slideParts)
                {
                    var slide = presentation.Slides.Add(presentation.Slides.Count + 1, PpSlideLayout.ppLayoutBlank);
                    var tree = Read(zip, slidePart.Value).Descendants(p + "spTree").First();
                    foreach (var element in tree.Elements())
                    {
                        var type = ShapeType(element.Name.LocalName);
                        if (type == null)
                        {
                            continue;
                        }

                        var extent = element.Descendants(a + "ext").FirstOrDefault();
                        slide.Shapes.Add(new Shape
                        {
                            Name = (string)element.Descendants(p + "cNvPr").First().Attribute("name"),
                            Type = type.Value,
                            Width = extent == null ? 0 : Points(extent, "cx"),
                            Height = extent == null ? 0 : Points(extent, "cy")
                        });
                    }
                }

                return this.Show(presentation, WithWindow);
            }
        }

        internal void Remove(Presentation presentation)
        {
            this._presentations.Remove(presentation);
            if (this.Application.ActivePresentation == presentation)
            {
                this.Application.ActivePresentation = null;
                this.Application.ActiveWindow.View.Slide = null;
            }
        }

        private Presentation Show(Presentation presentation, MsoTriState withWindow)
        {
            this._presentations.Add(presentation);
            if (withWindow == MsoTriState.msoTrue)
            {
                this.Application.ActivePresentation = presentation;
                this.Application.ActiveWindow.View.Slide = presentation.Slides.Count > 0 ? presentation.Slides[1] : null;
            }

            return presentation;
        }

        private static XDocument Read(ZipArchive zip, string partName)
        {
            using (var stream = zip.GetEntry(partName).Open())
            {
                return XDocument.Load(stream);
            }
        }

        private static float Points(XElement element, string attributeName)
        {
            return (long)element.Attribute(attributeName) / EmuPerPoint;
        }

        private static MsoShapeType? ShapeType(string elementName)
        {
            switch (elementName)
            {
                // Here each sp element counts as an autoshape and each graphic frame as a table.
                // PowerPoint reports text boxes, placeholders and charts under their own types.
                case "sp": return MsoShapeType.msoAutoShape;
                case "pic": return MsoShapeType.msoPicture;
                case "grpSp": return MsoShapeType.msoGroup;
                case "graphicFrame": return MsoShapeType.msoTable;
                case "cxnSp": return MsoShapeType.msoLine;
                default: return null;
            }
        }
    }
}
