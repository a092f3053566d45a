/*
 * Gives the shape library one shared in-memory item store: a single instance created when the
 * class is first used and returned by Instance.
 */
using Talrotro.OfficeTools.Infrastructure.Common.Extensions;
using Talrotro.OfficeTools.MediaLibrary.ViewModels;

namespace Talrotro.OfficeTools.MediaLibrary.Caching
{
    public class ShapesInMemoryHolder : ObjectsInMemoryHolder
    {
        private static ShapesInMemoryHolder objectsInMemoryHolder = new ShapesInMemoryHolder();

        public static ShapesInMemoryHolder Instance
        {
            get { return objectsInMemoryHolder; }
        }
    }
}
