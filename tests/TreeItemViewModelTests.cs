/*
 * Checks how a folder's three-state check box and its children's check boxes follow each other. A
 * change on either side must update the other, including through a nested sub-folder.
 */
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
            // Each child needs both its Parent set and a place in Children, because a change flows
            // up through Parent and down through Children.
            var first = new TreeItemViewModel<FileSystemInfo> { Parent = folder };
            var second = new TreeItemViewModel<FileSystemInfo> { Parent = folder };
            folder.Children.Add(first);
            folder.Children.Add(second);

            folder.IsChecked = true;
            Assert.True(first.IsChecked);
            Assert.True(second.IsChecked);

            first.IsChecked = false;
            // One checked child and one unchecked child make the folder indeterminate, which is
            // shown as null.
            Assert.Null(folder.IsChecked);

            first.IsChecked = true;
            Assert.True(folder.IsChecked);

            first.IsChecked = false;
            second.IsChecked = false;
            // When every child is unchecked, the folder becomes false rather than null.
            Assert.False(folder.IsChecked);

            // A partly checked sub-folder leaves its folder partly checked.
            var subFolder = new TreeItemViewModel<FileSystemInfo> { Parent = folder };
            var firstInSub = new TreeItemViewModel<FileSystemInfo> { Parent = subFolder };
            subFolder.Children.Add(firstInSub);
            subFolder.Children.Add(new TreeItemViewModel<FileSystemInfo> { Parent = subFolder });
            folder.Children.Add(subFolder);
            // One of the sub-folder's two children is checked, so both the sub-folder and the
            // folder become null.
            firstInSub.IsChecked = true;
            Assert.Null(subFolder.IsChecked);
            Assert.Null(folder.IsChecked);
        }
    }
}
