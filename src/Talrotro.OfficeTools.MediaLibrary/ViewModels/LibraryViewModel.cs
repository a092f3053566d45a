namespace Talrotro.OfficeTools.MediaLibrary.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Talrotro.OfficeTools.Infrastructure.Common.Contracts;
    using Talrotro.OfficeTools.Infrastructure.Common.Extensions;
    using Talrotro.OfficeTools.Infrastructure.Common.Types;
    using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
    using Talrotro.OfficeTools.MediaLibrary.Caching;
    using Talrotro.Util.ServiceAdapters;
    using IContainer = Talrotro.OfficeTools.Infrastructure.Common.Contracts.IContainer;

    /// <summary>
    /// Base class for the libraries. Roots is the folder tree, and Selections holds one
    /// FileSystemViewModel per checked file. Both collections are either new and empty or taken
    /// from fileStructureInMemoryHolder.
    /// </summary>
    public abstract class LibraryViewModel : NotifyPropertyChangedBase
    {
        private int _rootsSelectedIndex;
        public int RootsSelectedIndex
        {
            get
            {
                return _rootsSelectedIndex;
            }

            set
            {
                if (value != _rootsSelectedIndex)
                {
                    _rootsSelectedIndex = value;

                    OnPropertyChanged("RootsSelectedIndex");
                }
            }
        }

        /// <summary>
        /// The casts throw when officeComponent does not implement the interface that matches
        /// officeApplicationType.
        /// </summary>
        protected LibraryViewModel(IOfficeComponent officeComponent, OfficeApplicationType officeApplicationType, FileStructureInMemoryHolder fileStructureInMemoryHolder, ObjectsInMemoryHolder objectsInMemoryHolder, string currentShapesDir = null, string currentImagesDir = null)
        {
            if (officeApplicationType == OfficeApplicationType.PowerPoint)
            {
                var powerPointComponent = (IPowerPointComponent)officeComponent;
            }
            else
            {
                var wordComponent = (IWordComponent)officeComponent;
            }

            // The holder's collections are reused only when both holders exist and the objects
            // holder matches the current directories. Otherwise both collections start empty.
            if (objectsInMemoryHolder == null || fileStructureInMemoryHolder == null)
            {
                this.Selections = new ObservableCollection<FileSystemViewModel>();
                this.Roots = new ObservableCollection<TreeItemViewModel<FileSystemInfo>>();
            }
            else if (!objectsInMemoryHolder.isInitialized(currentShapesDir, currentImagesDir))
            {
                this.Selections = new ObservableCollection<FileSystemViewModel>();
                this.Roots = new ObservableCollection<TreeItemViewModel<FileSystemInfo>>();
            }
            else
            {
                this.Selections = fileStructureInMemoryHolder.Selections;
                this.Roots = fileStructureInMemoryHolder.Roots;
            }

            // An intermediary collection to optimize when new roots are added.
            // If we create a view model for each root added, every root will show up as the
            // folders and shapes change. To avoid this, the code does the following:
            // 1. Listens for RootsChanged events.
            // 2. Store the roots in a separate collection (newItms).
            // 3. Whenever a new root is added, a message to create the FileSystemviewModels is can
            //    to occur later on the UI thread.
            // 4. Then when the CreateFileSystemViewModel event occurs, we add all the new roots to the
            //    list (as single block) so that the changed event only occurs once.
            var newItems = new ObservableCollection<TreeItemViewModel<FileSystemInfo>>();

            // For all existing root elements, subscribe to property changed events so we can 
            // check the IsChecked flag.
            PropertyChangedEventHandler onChildrenIsCheckedChanged =
                (s, e) =>
                    {
                        // If the property changed isn't IsChecked, don't care.
                        if (e.PropertyName != "IsChecked")
                        {
                            return;
                        }

                        // Get the item changed.
                        var treeItem = (TreeItemViewModel<FileSystemInfo>)s;

                        // Skip directories.
                        if (!(treeItem.Item is FileInfo))
                        {
                            return;
                        }

                        // Look for an existing view model.
                        var treeItemViewModel =
                            this.Selections.Where(fileVm => ReferenceEquals(fileVm.FileSystemInfo, treeItem.Item))
                                .FirstOrDefault();

                        // If we are set as checked and we don't have a view model, create the view model
                        // (but do it on the user-interface thread).
                        if (treeItem.IsChecked.HasValue)
                        {
                            // When no view model exists, treeItemViewModel is null and the
                            // Contains test passes, so the file is queued once. A null IsChecked
                            // (partly checked) changes nothing.
                            if (treeItem.IsChecked.Value && !this.Selections.Contains(treeItemViewModel))
                            {
                                // Add the new root. This, causes the appropiate view models
                                // to be created. See the logic for creating the view models below.
                                newItems.Add(treeItem);
                            }
                            // Otherwise, remove the item from the list of selected items.
                            else if (!treeItem.IsChecked.Value)
                            {
                                // When no view model was found this removes null, which has no
                                // effect.
                                this.Selections.Remove(treeItemViewModel);
                            }
                        }
                    };

            // Implement logic to update the list of shapes/images as the roots are updated.
            Roots.CollectionChanged += (s, e) =>
                {
                    // Get rid of old items.
                    if (e.OldItems != null)
                    {
                        // Subscriptions follow root membership. Only roots added after this
                        // handler is attached are subscribed; roots already in a reused Roots
                        // collection are not.
                        foreach (TreeItemViewModel<FileSystemInfo> oldItem in e.OldItems)
                        {
                            oldItem.ChildIsCheckedChanged -= onChildrenIsCheckedChanged;
                        }
                    }

                    // Hold on to new items.
                    if (e.NewItems != null)
                    {
                        foreach (TreeItemViewModel<FileSystemInfo> newItem in e.NewItems)
                        {
                            newItem.ChildIsCheckedChanged += onChildrenIsCheckedChanged;
                        }
                    }
                };

            // Handle changes to the collection by creating file system view models.
            var postedAddNewItem = false;

            // Whenever new roots are added, a file system view model is created.
            newItems.CollectionChanged += (s, e) =>
                {
                    // Skip actions that are not addition events.
                    if (e.Action != NotifyCollectionChangedAction.Add)
                    {
                        // The Clear in the posted step raises Reset, which is ignored here, so
                        // clearing does not schedule another pass.
                        return;
                    }

                    // Skip if we have already scheduled to post an add file system view item.
                    if (postedAddNewItem)
                    {
                        // Batches a burst of checks into one post. Example: five files checked
                        // before the UI context runs give five adds but one post, which creates
                        // all five view models.
                        return;
                    }

                    // Remember that we are already processing the add new item on the user-interface thread.
                    postedAddNewItem = true;

                    // Schedule the creation of new shape/image view model.
                    // Note: on the user-interface thread (via the Synchronization context).
                    this.SynchronizationContext.Post(
                        x =>
                            {
                                // Copy items.
                                var items = new System.Collections.Generic.List<TreeItemViewModel<FileSystemInfo>>(newItems.Distinct());

                                // Start over again for the next set of files.
                                newItems.Clear();

                                // Reset the flag.
                                postedAddNewItem = false;

                                // newItems has already been copied and cleared and the flag reset,
                                // so checks made while these view models are built start a new
                                // batch instead of being lost. Distinct drops a tree item that was
                                // queued twice.
                                InfrastructureLogger.SafeWrite(TraceLevel.Info, "MediaLibrary: Creating shapes/images view model.");

                                // Start processing.
                                foreach (var treeItem in items)
                                {
                                    // If the item is checked, but don't have a view model, create one now.
                                    if (treeItem.IsChecked.HasValue)
                                    {
                                        // An item unchecked between queueing and this pass is
                                        // skipped.
                                        if (treeItem.IsChecked.Value)
                                        {
                                            FileSystemViewModel o = CreateFileSystemViewModel(treeItem);
                                            this.Selections.Add(o);
                                        }
                                    }
                                }

                                InfrastructureLogger.SafeWrite(TraceLevel.Info, "MediaLibrary: Done creating shapes/images view model.");
                            },
                        null);
                };

            // If there are any roots, keep the first one expanded and selected.
            this.SynchronizationContext.Post(
                o =>
                    {
                        // Skip empty collections.
                        if (this.Roots.Count == 0)
                        {
                            // Runs after all constructors have finished, so roots added by a
                            // derived constructor are already in Roots.
                            return;
                        }

                        // By default, the first root will be selected.
                        this.Roots[0].IsChecked = true;
                    },
                null);
        }

        /// <summary>
        /// Works out the out-of-process state itself. PowerPoint is tried first, and Word only when
        /// resolving PowerPoint or running its macro throws. When both throw, the state stays out
        /// of process.
        /// </summary>
        protected LibraryViewModel(IContainer container, FileStructureInMemoryHolder fileStructureInMemoryHolder, ObjectsInMemoryHolder objectsInMemoryHolder,
                                        string currentShapesDir = null, string currentImagesDir = null)
            : base(container)
        {
            // Resolve the office component.
            var invokeOutOfProc = true;
            IPowerPointComponent pptComponent = null;
            IWordComponent wordComponent = null;
            
            try
            {
                pptComponent = container.Resolve<IPowerPointComponent>();
                var okVersion = pptComponent.OfficeVersion;
                if (pptComponent != null)
                {
                    // The macro must return a bool. Any other result throws and sends the check on
                    // to the Word component.
                    invokeOutOfProc = (bool)pptComponent.RunMacro("InvokeOutOfProc")
                                     || okVersion <= 11;
                }
            }
            catch (Exception e)
            {
                e.Log(MethodBase.GetCurrentMethod());
                try
                {
                    wordComponent = container.Resolve<IWordComponent>();
                    var okVersion = wordComponent.OfficeVersion;
                    if (wordComponent != null)
                    {
                        invokeOutOfProc = (bool)wordComponent.RunMacro("InvokeOutOfProc")
                                          || okVersion <= 11;
                    }
                }
                catch
                {
                    invokeOutOfProc = true;
                }
            }

            // Out of process always starts with empty collections and never reuses the holders'
            // collections.
            if (invokeOutOfProc)
            {
                this.Selections = new ObservableCollection<FileSystemViewModel>();
                this.Roots = new ObservableCollection<TreeItemViewModel<FileSystemInfo>>();
            }
            else if (objectsInMemoryHolder == null || fileStructureInMemoryHolder == null)
            {
                this.Selections = new ObservableCollection<FileSystemViewModel>();
                this.Roots = new ObservableCollection<TreeItemViewModel<FileSystemInfo>>();
            }
            else if (!objectsInMemoryHolder.isInitialized(currentShapesDir, currentImagesDir))
            {
                this.Selections = new ObservableCollection<FileSystemViewModel>();
                this.Roots = new ObservableCollection<TreeItemViewModel<FileSystemInfo>>();
            }
            else
            {
                this.Selections = fileStructureInMemoryHolder.Selections;
                this.Roots = fileStructureInMemoryHolder.Roots;
            }

            // An intermediary collection to optimize when new roots are added.
            // If we create a view model for each root added, every root will show up as the
            // folders and shapes change. To avoid this, the code does the following:
            // 1. Listens for RootsChanged events.
            // 2. Store the roots in a separate collection (newItems).
            // 3. Whenever a new root is added, a message to create the FileSystemviewModels is can
            //    to occur later on the UI thread.
            // 4. Then when the CreateFileSystemViewModel event occurs, we add all the new roots to the
            //    list (as single block) so that the changed event only occurs once.
            var newItems = new ObservableCollection<TreeItemViewModel<FileSystemInfo>>();

            // For all existing root elements, subscribe to property changed events so we can 
            // check the IsChecked flag.
            PropertyChangedEventHandler onChildrenIsCheckedChanged =
                (s, e) =>
                {
                    // If the property changed isn't IsChecked, don't care.
                    if (e.PropertyName != "IsChecked")
                    {
                        // The handlers below are the same wiring as in the other constructor.
                        return;
                    }

                    // Get the item changed.
                    var treeItem = (TreeItemViewModel<FileSystemInfo>)s;

                    // Skip directories.
                    if (!(treeItem.Item is FileInfo))
                    {
                        return;
                    }

                    // Look for an existing view model.
                    var treeItemViewModel =
                        this.Selections.Where(fileVm => ReferenceEquals(fileVm.FileSystemInfo, treeItem.Item))
                            .FirstOrDefault();

                    // If we are set as checked and we don't have a view model, create the view model
                    // (but do it on the user-interface thread).
                    if (treeItem.IsChecked.HasValue)
                    {
                        // A null treeItemViewModel passes this test, so a checked file with no
                        // view model yet is queued once.
                        if (treeItem.IsChecked.Value && !this.Selections.Contains(treeItemViewModel))
                        {
                            // Add the new root. This, causes the appropiate view models
                            // to be created. See the logic for creating the view models below.
                            newItems.Add(treeItem);
                        }
                        // Otherwise, remove the item from the list of selected items.
                        else if (!treeItem.IsChecked.Value)
                        {
                            this.Selections.Remove(treeItemViewModel);
                        }
                    }
                };

            // Implement logic to update the list of shapes/images as the roots are updated.
            this.Roots.CollectionChanged += (s, e) =>
                {
                    // Get rid of old items.
                    if (e.OldItems != null)
                    {
                        foreach (TreeItemViewModel<FileSystemInfo> oldItem in e.OldItems)
                        {
                            oldItem.ChildIsCheckedChanged -= onChildrenIsCheckedChanged;
                        }
                    }

                    // Hold on to new items.
                    if (e.NewItems != null)
                    {
                        foreach (TreeItemViewModel<FileSystemInfo> newItem in e.NewItems)
                        {
                            newItem.ChildIsCheckedChanged += onChildrenIsCheckedChanged;
                        }
                    }
                };

            // Handle changes to the collection by creating file system view models.
            var postedAddNewItem = false;

            // Whenever new roots are added, a file system view model is created.
            newItems.CollectionChanged += (s, e) =>
                {
                    // Skip actions that are not addition events.
                    if (e.Action != NotifyCollectionChangedAction.Add)
                    {
                        return;
                    }

                    // Skip if we have already scheduled to post an add file system view item.
                    if (postedAddNewItem)
                    {
                        return;
                    }

                    // Remember that we are already processing the add new item on the user-interface thread.
                    postedAddNewItem = true;

                    // Schedule the creation of new shape/image view model.
                    // Note: on the user-interface thread (via the Synchronization context).
                    this.SynchronizationContext.Post(
                        x =>
                        {
                            // Copy items.
                            var items = new System.Collections.Generic.List<TreeItemViewModel<FileSystemInfo>>(newItems.Distinct());

                            // Start over again for the next set of files.
                            newItems.Clear();

                            // Reset the flag.
                            postedAddNewItem = false;

                            InfrastructureLogger.SafeWrite(TraceLevel.Info,
                                "MediaLibrary: Creating shapes/images view model.");

                            // Start processing.
                            foreach (var treeItem in items)
                            {
                                // If the item is checked, but don't have a view model, create one now.
                                if (treeItem.IsChecked.HasValue)
                                {
                                    if (treeItem.IsChecked.Value)
                                    {
                                        FileSystemViewModel o = CreateFileSystemViewModel(treeItem);
                                        this.Selections.Add(o);
                                    }
                                }
                            }

                            InfrastructureLogger.SafeWrite(TraceLevel.Info,
                                "MediaLibrary: Done creating shapes/images view model.");
                        },
                        null);
                };

            // If there are any roots, keep the first one expanded and selected.
            this.SynchronizationContext.Post(
                o =>
                    {
                        // Skip empty collections.
                        if (this.Roots.Count == 0)
                        {
                            return;
                        }

                        // By default, the first root will be selected.
                        this.Roots[0].IsChecked = true;
                    },
                null);
        }

        // Returns a specific file system view model.
        protected abstract FileSystemViewModel CreateFileSystemViewModel(
            TreeItemViewModel<FileSystemInfo> treeItem);

        // Gets the collection of roots to show.
        public ObservableCollection<TreeItemViewModel<FileSystemInfo>> Roots { get; private set; }

        // Gets the currently selected item.
        public ObservableCollection<FileSystemViewModel> Selections { get; private set; }

        // Creates a file system object from a file system path.
        protected static TreeItemViewModel<FileSystemInfo> CreateDirectoryInfo(
            string path,
            string[] fileSearchPatterns)
        {
            // Create a file system view model from a directory.
            try
            {
                // Grab the directory object.
                var directory = new DirectoryInfo(path);

                // First, create a view model for the directory itself.
                var directoryTreeItem = new TreeItemViewModel<FileSystemInfo> { Item = directory };

                // Then, create view models for all the sub-directories.
                foreach (var subDirectory in directory.GetDirectories())
                {
                    // Create the sub-directory.
                    var subTreeItem = CreateDirectoryInfo(subDirectory.FullName, fileSearchPatterns);

                    // If we found there are no sub-directories with files, skip it.
                    if (subTreeItem == null)
                    {
                        continue;
                    }

                    // Otherwise, save the subdirectory as a child of this view model.
                    subTreeItem.Parent = directoryTreeItem;
                    // The recursive call returns null for a folder with no matching file at any
                    // depth, so only folders that lead to a file are kept. A failure inside a
                    // subfolder drops only that subfolder.
                    directoryTreeItem.Children.Add(subTreeItem);
                }

                // Then create view models for all the files of our interests.
                var fileInfos = new System.Collections.Generic.SortedList<string, FileInfo>();

                // Patterns take the form "*.ext". A file matched by more than one pattern is kept
                // once, keyed by its full path.
                foreach (var fileSearchPattern in fileSearchPatterns)
                {
                    foreach (var file in directory.GetFiles(fileSearchPattern))
                    {
                        // GetFiles with a three-letter pattern such as "*.doc" also returns
                        // ".docx" files. The exact-extension test drops those unless "*.docx" is
                        // itself a pattern. Names starting with "~" are never listed.
                        if (!file.Name.StartsWith(@"~")
                            && !fileInfos.ContainsKey(file.FullName)
                            && fileSearchPatterns.Contains("*" + file.Extension, StringComparer.OrdinalIgnoreCase))
                        {
                            fileInfos[file.FullName] = file;
                        }
                    }
                }

                // The sorted list orders files by full path with the default string comparer.
                // Files are added after all subfolders, so subfolders come first among the
                // children.
                foreach (var file in fileInfos.Values)
                {
                    var fileTreeItem = new TreeItemViewModel<FileSystemInfo> { Item = file, Parent = directoryTreeItem };
                    directoryTreeItem.Children.Add(fileTreeItem);
                }

                // Finally, skip directories that don't have any template files.
                if (directoryTreeItem.Children.Count == 0)
                {
                    // A folder with nothing to show and a folder that throws (for example a
                    // missing path or denied access) both return null, so callers cannot tell the
                    // two apart.
                    return null;
                }

                // Return the view model.
                return directoryTreeItem;
            }
            catch (Exception e)
            {
                e.Log(MethodBase.GetCurrentMethod());
                return null;
            }
        }
    }
}
