namespace Talrotro.OfficeTools.MediaLibrary.Tests
{
    using System.IO;
    using Talrotro.OfficeTools.MediaLibrary.ViewModels;
    using Xunit;

    public class TreeItemViewModelTests
    {
        [Fact]
        public void FolderCheckBoxFollowsItsFiles()
        {
            var folder = new TreeItemViewModel<FileSystemInfo>();
            var first = new TreeItemViewModel<FileSystemInfo> { Parent = folder };
            var second = new TreeItemViewModel<FileSystemInfo> { Parent = folder };
            folder.Children.Add(first);
            folder.Children.Add(second);

            folder.IsChecked = true;
            Assert.True(first.IsChecked);
            Assert.True(second.IsChecked);

            first.IsChecked = false;
            Assert.Null(folder.IsChecked);

            first.IsChecked = true;
            Assert.True(folder.IsChecked);

            first.IsChecked = false;
            second.IsChecked = false;
            Assert.False(folder.IsChecked);
        }
    }
}
