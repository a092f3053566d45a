// Stand-in for the Windows clipboard that Office copies shapes to: one per process.
namespace Microsoft.Office
{
    using System.Runtime.InteropServices;
    using Microsoft.Office.Interop.PowerPoint;

    internal static class Clipboard
    {
        private static Shape shape;

        public static Shape Shape
        {
            get
            {
                if (shape == null)
                {
                    throw new COMException("The clipboard is empty.");
                }

                return shape;
            }

            set { shape = value; }
        }
    }
}
