namespace Talrotro.OfficeTools.MediaLibrary.Tests
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using Talrotro.OfficeTools.MediaLibrary.Caching;
    using Talrotro.OfficeTools.MediaLibrary.ViewModels;
    using Talrotro.Util.ServiceAdapters;
    using Xunit;

    public class CachingTests
    {
        private class Holder : ObjectsInMemoryHolder
        {
        }

        [Fact]
        public void ItemsInMemoryServeOnlyTheFoldersTheyWereReadFrom()
        {
            var holder = new Holder();
            var items = new ObservableCollection<ItemViewModel>();
            var file = new FileInfo("deck.pptx");
            Assert.False(holder.isInitialized("shapes", "images"));

            holder.insertItems(file, ref items, "shapes", "images");
            Assert.True(holder.isInitialized("shapes", "images"));
            Assert.False(holder.isInitialized("shapes", "other"));
            Assert.False(holder.isInitialized(null, null));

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

            holder.Roots.Add(new TreeItemViewModel<FileSystemInfo>());
            Assert.False(holder.isInitialized());

            holder.Roots.Add(new TreeItemViewModel<FileSystemInfo>());
            Assert.False(holder.isInitialized());

            holder.Roots[1].Children.Add(new TreeItemViewModel<FileSystemInfo>());
            Assert.True(holder.isInitialized());
        }

        [Fact]
        public void CacheIsWrittenAfterTheSourceAndNotUsedWhenMissingOrOlder()
        {
            var folders = new Folders();
            var source = new FileInfo(Path.Combine(folders.Folder("Shapes", "deck.pptx"), "deck.pptx"));
            var cache = new MediaCacheManager(source.DirectoryName + @"\Cached");
            var items = new ObservableCollection<ItemViewModel>
            {
                new ItemViewModel { Name = "Slide1", ImageStream = new MemoryStream(new byte[] { 1 }), PreviewImageStream = new MemoryStream(new byte[] { 2 }) }
            };
            var read = items;
            Assert.False(cache.Deserialize(source, ref read, OfficeApplicationType.PowerPoint));

            Assert.True(cache.Serialize(source, items));
            var cacheFile = new FileInfo(source.DirectoryName + @"\Cached\deck.pptx.cached");
            Assert.True(cacheFile.Exists);

            cacheFile.LastWriteTime = source.LastWriteTime.AddMinutes(-1);
            Assert.False(cache.Deserialize(source, ref read, OfficeApplicationType.PowerPoint));
            Assert.Same(items, read);
        }
    }
}
