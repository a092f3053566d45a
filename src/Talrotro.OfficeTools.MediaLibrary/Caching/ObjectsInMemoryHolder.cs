/*
 * Keeps item collections in memory, keyed by the full path of their source, along with the one or
 * two object folders given on the last insert. getItems returns the stored collection itself, so
 * changes made through it show in later reads. isInitialized lets callers skip reloading when the
 * store is not empty and the requested folders match the last ones recorded.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using Talrotro.OfficeTools.Infrastructure.Common.Extensions;
using Talrotro.OfficeTools.MediaLibrary.ViewModels;

namespace Talrotro.OfficeTools.MediaLibrary.Caching
{
    public abstract class ObjectsInMemoryHolder
    {
        private Dictionary<string, ObservableCollection<ItemViewModel>> inMemItems =
            new Dictionary<string, ObservableCollection<ItemViewModel>>();

        private string lastObjects_1_DirUsed;
        private string lastObjects_2_DirUsed;

        public ObjectsInMemoryHolder()
        {
        }

        /// <summary>
        /// Strings are compared with ordinal, case-sensitive equality. Example: after an insert
        /// with ("A", null), the call ("A", null) gives true. The call ("A", "B") gives false
        /// because the stored second folder is null, and (null, null) always gives false.
        /// </summary>
        public bool isInitialized(string objectsDir_1, string objectsDir_2)
        {
            if (inMemItems.Count == 0)
            {
                return false;
            }
            
            if (objectsDir_1 == null && objectsDir_2 == null)
            {
                return false;
            }
            
            if (objectsDir_1 != null && objectsDir_2 == null)
            {
                return lastObjects_1_DirUsed == objectsDir_1;
            }
            
            if (objectsDir_1 == null && objectsDir_2 != null)
            {
                return lastObjects_2_DirUsed == objectsDir_2;
            }

            return lastObjects_1_DirUsed == objectsDir_1 && lastObjects_2_DirUsed == objectsDir_2;
        }

        public bool getItems(FileSystemInfo fileSystemInfo, ref ObservableCollection<ItemViewModel> items)
        {
            InfrastructureLogger.SafeWrite(TraceLevel.Info, "MediaLibrary: Getting items  from memory.");

            if (inMemItems.ContainsKey(fileSystemInfo.FullName))
            {
                items = inMemItems[fileSystemInfo.FullName];
                return true;
            }

            return false;
        }

        public void insertItems(FileSystemInfo fileSystemInfo, ref ObservableCollection<ItemViewModel> items, string objectsDir_1, string objectsDir_2 = null)
        {
            InfrastructureLogger.SafeWrite(TraceLevel.Info, "MediaLibrary: Preserving items in memory.");

            // Both folders are overwritten on every insert. An insert for one folder pair
            // therefore changes the answer for items stored earlier under another pair. Entries
            // are never removed, and a repeated path replaces its earlier collection.
            lastObjects_1_DirUsed = objectsDir_1;
            lastObjects_2_DirUsed = objectsDir_2;

            inMemItems[fileSystemInfo.FullName] = items;
        }
    }
}
