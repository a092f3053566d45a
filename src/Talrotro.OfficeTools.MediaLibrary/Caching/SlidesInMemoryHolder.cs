/*
 * Gives the slide library one shared in-memory item store: a single instance created when the
 * class is first used and returned by Instance.
 */
using Talrotro.OfficeTools.Infrastructure.Common.Extensions;
using Talrotro.OfficeTools.MediaLibrary.ViewModels;

namespace Talrotro.OfficeTools.MediaLibrary.Caching
{
    public class SlidesInMemoryHolder : ObjectsInMemoryHolder
    {
        private static SlidesInMemoryHolder objectsInMemoryHolder = new SlidesInMemoryHolder();

        public static SlidesInMemoryHolder Instance
        {
            get { return objectsInMemoryHolder; }
        }
    }
}
