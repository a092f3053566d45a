/*
 * Gives each test its own folder under the system temp path, named by a new GUID, so that tests
 * don't see each other's files. Folder creates subfolders holding empty files. WritePresentation
 * zips presentation.xml and one slide part for each slide, and every shape in those parts gets the
 * same size, an id and a name.
 */
namespace Talrotro.OfficeTools.MediaLibrary.Tests
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Text;

    // Folders and Office files made for one test.
    public class Folders
    {
        /// <summary>
        /// The PresentationML and DrawingML namespaces, bound to the p: and a: prefixes in the XML
        /// written below.
        /// </summary>
        private const string P = "http://schemas.openxmlformats.org/presentationml/2006/main";
        private const string A = "http://schemas.openxmlformats.org/drawingml/2006/main";

        public Folders()
        {
            // The "N" format gives 32 hex digits with no hyphens.
            this.Root = Path.Combine(Path.GetTempPath(), "MediaLibraryTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.Root);
        }

        public string Root { get; private set; }

        // Makes a folder, with empty files, under the test's root.
        public string Folder(string name, params string[] files)
        {
            // A name such as "Shapes/Arrows" makes nested folders, because CreateDirectory also
            // creates any missing parents.
            var path = Path.Combine(this.Root, name);
            Directory.CreateDirectory(path);
            foreach (var file in files)
            {
                File.WriteAllText(Path.Combine(path, file), string.Empty);
            }

            return path;
        }

        // Writes a .pptx whose slides hold shapes of the given element names (sp, pic, grpSp, graphicFrame, cxnSp).
        public static void WritePresentation(string path, params string[][] slides)
        {
            using (var zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                // The slide size is given in EMU, at 12700 per point: 12192000 x 6858000 is 960 x
                // 540 points.
                Write(zip, "ppt/presentation.xml", "<p:presentation xmlns:p='" + P + "'><p:sldSz cx='12192000' cy='6858000'/></p:presentation>");
                for (var i = 0; i < slides.Length; i++)
                {
                    // The shape at index j gets id j+2 and the name "<element> j+1", so { "sp",
                    // "pic" } gives ids 2 and 3 and the names "sp 1" and "pic 2". Every shape is
                    // 2540000 x 1270000 EMU, which is 200 x 100 points.
                    var shapes = string.Concat(slides[i].Select((name, j) =>
                        "<p:" + name + "><p:nv><p:cNvPr id='" + (j + 2) + "' name='" + name + " " + (j + 1) + "'/></p:nv>" +
                        "<p:spPr><a:xfrm><a:ext cx='2540000' cy='1270000'/></a:xfrm></p:spPr></p:" + name + ">"));
                    // Slide parts are numbered from 1: slide1.xml, slide2.xml and so on.
                    Write(zip, "ppt/slides/slide" + (i + 1) + ".xml",
                        "<p:sld xmlns:p='" + P + "' xmlns:a='" + A + "'><p:cSld><p:spTree><p:nvGrpSpPr/>" + shapes + "</p:spTree></p:cSld></p:sld>");
                }
            }
        }

        private static void Write(ZipArchive zip, string name, string xml)
        {
            using (var stream = zip.CreateEntry(name).Open())
            {
                // GetBytes writes no byte order mark.
                var bytes = Encoding.UTF8.GetBytes(xml);
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
