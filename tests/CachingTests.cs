/*
 * Tests the media library's two in-memory holders and its cache of item files. The first test
 * inserts items under pairs of shape and image folders and asserts that isInitialized matches only
 * the pair given at insertion, with null standing for a folder that was left out. The second adds
 * roots and children until the file-structure holder counts as initialized. The third writes and
 * reads cache files through MediaCacheManager, then makes the cache file older than its source and
 * then overwrites it with another type, and expects each of those reads to be refused.
 */
namespace Talrotro.OfficeTools.MediaLibrary.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Formatters.Binary;
    using Talrotro.OfficeTools.MediaLibrary.Caching;
    using Talrotro.OfficeTools.MediaLibrary.ViewModels;
    using Talrotro.Util.ServiceAdapters;
    using Xunit;

    public class CachingTests
    {
        /// <summary>
        /// Adds no members; the test calls ObjectsInMemoryHolder's own methods through it.
        /// </summary>
        private class Holder : ObjectsInMemoryHolder
        {
        }

        [Fact]
        public void ItemsInMemoryServeOnlyTheFoldersTheyWereReadFrom()
        {
            var holder = new Holder();
            var items = new ObservableCollection<ItemViewModel>();
            var file = new FileInfo("deck.pptx");
            // A fresh holder answers false before anything is inserted.
            Assert.False(holder.isInitialized("shapes", "images"));

            // Inserting with both folders marks only that exact pair: another image folder, or two
            // nulls, still gives false.
            holder.insertItems(file, ref items, "shapes", "images");
            Assert.True(holder.isInitialized("shapes", "images"));
            Assert.False(holder.isInitialized("shapes", "other"));
            Assert.False(holder.isInitialized(null, null));

            // When only one folder is passed, the other is null, and isInitialized has to be asked
            // with null in the same place.
            holder.insertItems(file, ref items, "shapes");
            Assert.True(holder.isInitialized("shapes", null));
            Assert.False(holder.isInitialized("other", null));

            holder.insertItems(file, ref items, null, "images");
            Assert.True(holder.isInitialized(null, "images"));
            Assert.False(holder.isInitialized(null, "other"));
        }

        [Fact]
        public void FileStructureInMemoryNeedsTwoRootsAndAFile()
        {
            var holder = new FileStructureInMemoryHolder();
            Assert.False(holder.isInitialized());

            // The roots are empty TreeItemViewModels, so only their number and the second root's
            // children decide the answer.
            holder.Roots.Add(new TreeItemViewModel<FileSystemInfo>());
            Assert.False(holder.isInitialized());

            holder.Roots.Add(new TreeItemViewModel<FileSystemInfo>());
            Assert.False(holder.isInitialized());

            // One root is not enough, and neither are two roots with no files; a child under the
            // second root makes it true.
            holder.Roots[1].Children.Add(new TreeItemViewModel<FileSystemInfo>());
            Assert.True(holder.isInitialized());
        }

        [Fact]
        public void CacheIsReadOnlyForItsOwnSourceWhenNotOlderAndHoldingItems()
        {
            var folders = new Folders();
            // deck.pptx is an empty file that Folders.Folder makes; only its path and write time
            // matter here.
            var source = new FileInfo(Path.Combine(folders.Folder("Shapes", "deck.pptx"), "deck.pptx"));
            var cache = new MediaCacheManager(source.DirectoryName + @"\Cached");
            Func<string, ObservableCollection<ItemViewModel>> itemsNamed = name => new ObservableCollection<ItemViewModel>
            {
                new ItemViewModel { Name = name, ImageStream = new MemoryStream(new byte[] { 1 }), PreviewImageStream = new MemoryStream(new byte[] { 2 }) }
            };
            var items = itemsNamed("Slide1");
            var read = items;
            // Nothing has been written yet, so the read fails.
            Assert.False(cache.Deserialize(source, ref read, OfficeApplicationType.PowerPoint));

            Assert.True(cache.Serialize(source, items));
            // The cache file is found by searching the whole test root, and Single requires
            // exactly one .cached file at this point.
            var cacheFile = new FileInfo(Directory.GetFiles(folders.Root, "*.cached", SearchOption.AllDirectories).Single());

            // The items are read back before the bitmaps, which need WPF; a source of the same name elsewhere has its own cache.
            var sameName = new FileInfo(Path.Combine(folders.Folder("Other", "deck.pptx"), "deck.pptx"));
            Assert.True(cache.Serialize(sameName, itemsNamed("Other")));
            cache.Deserialize(source, ref read, OfficeApplicationType.PowerPoint);
            // read now holds a collection deserialized from this source's own cache, named Slide1
            // and not Other.
            Assert.Equal("Slide1", read.Single().Name);

            read = items;
            // A cache one minute older than its source counts as stale: the read fails and read is
            // still the same items collection.
            cacheFile.LastWriteTime = source.LastWriteTime.AddMinutes(-1);
            Assert.False(cache.Deserialize(source, ref read, OfficeApplicationType.PowerPoint));
            Assert.Same(items, read);

            // A cache file that holds other types is not read.
            using (var stream = cacheFile.Create())
            {
                // A valid BinaryFormatter stream, but of a List<string> rather than item view
                // models.
                new BinaryFormatter().Serialize(stream, new List<string> { "Slide1" });
            }

            Assert.False(cache.Deserialize(source, ref read, OfficeApplicationType.PowerPoint));
            Assert.Same(items, read);
        }
    }
}
