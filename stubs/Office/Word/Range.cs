// Stand-in for Microsoft.Office.Interop.Word: the content of a document; its picture is a blank page.
namespace Microsoft.Office.Interop.Word
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;

    public class Range
    {
        // A blank letter page (8.5 x 11 inches at 96 dpi) as image bytes.
        public object EnhMetaFileBits
        {
            get
            {
                using (var bitmap = new Bitmap(816, 1056))
                using (var graphics = Graphics.FromImage(bitmap))
                using (var stream = new MemoryStream())
                {
                    graphics.Clear(Color.White);
                    bitmap.Save(stream, ImageFormat.Png);
                    return stream.ToArray();
                }
            }
        }
    }
}
