using System;
using System.Collections.ObjectModel;
using System.IO;
using Talrotro.OfficeTools.Infrastructure.Common.Types;
using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
using Talrotro.OfficeTools.MediaLibrary.Caching;

namespace Talrotro.OfficeTools.MediaLibrary.ViewModels
{
    // Represents a file or folder.
    public class FileSystemViewModel : NotifyPropertyChangedBase
    {
        // Internal member used to create Selection property of this instance.
        private ItemViewModel _selection;

        // Constructs the view model object.
        public FileSystemViewModel(FileSystemInfo fileSystemInfo, string cachePath)
        {
            if (fileSystemInfo == null)
            {
                throw new ArgumentNullException("fileSystemInfo");
            }

            FileSystemInfo = fileSystemInfo;
            Text = fileSystemInfo.Name;

            if (!string.IsNullOrEmpty(cachePath))
            {
                // Cache files go into a "Cached" subfolder of cachePath. A null or empty path
                // leaves mediaCacheManager null, and callers check for that before using the
                // cache.
                mediaCacheManager = new MediaCacheManager(cachePath + @"\Cached");
            }

            // By default, the add-in may initialize this object of run on separate thread.
            // If a new thread is created, it will not have installed the 
            // SynchoronizationContext if it has been installed in the user-interface thread.
            // This logic below creates a collection object on the user-interface thread.
            this.SynchronizationContext.Send(
                o => this.Items = new ObservableCollection<ItemViewModel>(), 
                null);
        }

        // Gets the corresponding .NET FileSystemInfo object.
        public FileSystemInfo FileSystemInfo { get; private set; }

        // Gets or sets the name shown in the user-interface.
        public string Text { get; set; }

        // Gets or sets the list of subdirectories and shapes in this directory.
        public ObservableCollection<ItemViewModel> Items { get; set; }

        // Gets or sets the currently selection shape.
        public ItemViewModel Selection
        {
            get
            {
                return this._selection;
            }

            set
            {
                // Skip if we are simply being assigned the same object again.
                if (ReferenceEquals(this._selection, value))
                {
                    return;
                }

                // Clear the old selection object's selection.
                if (this._selection != null)
                {
                    this._selection.IsSelected = false;
                }

                // Assign the new selection.
                this._selection = value;

                // Update the selection object's selection.
                if (this._selection != null)
                {
                    this._selection.IsSelected = true;
                }

                // Raise the property changed event.
                this.OnPropertyChanged("Selection");
            }
        }

        // Gets or sets whether or not to only show the Selection property.
        public bool SelectionOnly { get; set; }

        /// <summary>
        /// True when the component's "InvokeOutOfProc" macro returns true, or when OfficeVersion is
        /// 11 or lower. Any failure while running the macro, including a result that is not a bool,
        /// also counts as out of process.
        /// </summary>
        protected bool RunningOutOfProcess(IOfficeComponent officeComponent)
        {
            var okVersion = officeComponent.OfficeVersion;
            bool invokeOutOfProc = true;
            try
            {
                invokeOutOfProc = (bool)officeComponent.RunMacro("InvokeOutOfProc")
                                  || okVersion <= 11;
            }
            catch
            {
                invokeOutOfProc = true;
            }

            return invokeOutOfProc;
        }
        /// <summary>
        /// Null when no cache path was given to the constructor.
        /// </summary>
        protected MediaCacheManager mediaCacheManager;
    }
}
