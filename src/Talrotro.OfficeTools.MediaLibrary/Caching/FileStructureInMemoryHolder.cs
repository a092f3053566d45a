/*
 * Holds a file-system tree and the current selections in memory as observable collections. The
 * constructor creates both collections empty, so callers can bind to them at once. isInitialized
 * reports whether the tree has been loaded.
 */
using System.Collections.ObjectModel;
using System.IO;
using Talrotro.OfficeTools.MediaLibrary.ViewModels;

namespace Talrotro.OfficeTools.MediaLibrary.Caching
{
    public class FileStructureInMemoryHolder
    {
        public ObservableCollection<TreeItemViewModel<FileSystemInfo>> Roots { get; set; }
        public ObservableCollection<FileSystemViewModel> Selections { get; set; }

        public FileStructureInMemoryHolder()
        {
            Selections = new ObservableCollection<FileSystemViewModel>();
            Roots = new ObservableCollection<TreeItemViewModel<FileSystemInfo>>();
        }

        public bool isInitialized()
        {
            if (Roots.Count == 0)
            {
                return false;
            }

            if (Roots.Count < 2)
            {
                return false;
            }

            // Loaded means there are at least two roots and at least one of the first two roots
            // has children. Any roots after the second are not checked.
            if (Roots[0].Children.Count == 0
                && Roots[1].Children.Count == 0)
            {
                return false;
            }

            return true;
        }
    }
}
