/*
 * Builds a library tree with two roots, "Shapes" and "Images", from two folder paths, and turns
 * checked files into shape or image view models. Every constructor path that completes ends in
 * LoadShapesAndImages. That method picks the file patterns from the host application and its
 * version, and may keep the shared in-memory tree instead of rescanning. It then rebuilds Roots,
 * and MarkSubDirectoriesShapes labels the folders of the shape tree. CreateFileSystemViewModel
 * later uses that label to choose the view model type. The static holder below is shared by every
 * instance and handed to the base class, so separate panes can reuse one scanned structure.
 */
namespace Talrotro.OfficeTools.MediaLibrary.ViewModels
{
    using System;
    using System.IO;
    using Talrotro.OfficeTools.Infrastructure.Common.Contracts;
    using Talrotro.OfficeTools.Infrastructure.Common.Extensions;
    using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
    using Talrotro.OfficeTools.Infrastructure.Preferences;
    using Talrotro.OfficeTools.Infrastructure.Services.Contracts;
    using Talrotro.OfficeTools.MediaLibrary.Caching;
    using Talrotro.OfficeTools.MediaLibrary.ViewModels.ShapeLibrary;
    using Talrotro.Util.ServiceAdapters;
    using Microsoft.Office.Interop.PowerPoint;
    using File = System.IO.File;
    using Range = Microsoft.Office.Interop.Word.Range;
    using Word = Microsoft.Office.Interop.Word;

    public class ShapeLibraryViewModel : LibraryViewModel, IShapeLibraryViewModel, IDisposable
    {
        #region "Private variables"

        private IPowerPointComponent _powerPointComponent;
        private IWordComponent _wordComponent;
        /// <summary>
        /// Shared across instances; the base constructor takes its Roots and Selections only when
        /// ShapesInMemoryHolder.Instance reports itself initialized for the same shape and image
        /// folders.
        /// </summary>
        private static FileStructureInMemoryHolder fileStructureInMemoryHolder = new FileStructureInMemoryHolder();
        /// <summary>
        /// Set only by the constructor that takes an office component; null makes
        /// LoadShapesAndImages use the container-resolved application objects instead.
        /// </summary>
        private readonly OfficeApplicationType? _officeApplicationType;

        // Holds a PowerPoint application object for slides. Used only when container is initialized.
        private Application _pptApp;

        /// <summary>
        /// Assigned only in the container constructor, and only when no PowerPoint application
        /// could be resolved.
        /// </summary>
        private readonly Word.Application _wordApp;

        #endregion

        public ShapeLibraryViewModel(IOfficeComponent officeComponent, OfficeApplicationType officeApplicationType)
            : this(
                  officeComponent,
                  officeApplicationType,
                  PreferencesManager.Instance.Preferences.ShapeLibraryPreferences.ShapeFolderPath,
                  PreferencesManager.Instance.Preferences.ShapeLibraryPreferences.ImageFolderPath)
        {
        }

        /// <summary>
        /// The chained constructor runs first, including its initial load, and only then does this
        /// body run. A component resolved here replaces the one it set: PowerPoint is tried first,
        /// and Word is used when resolving PowerPoint throws.
        /// </summary>
        public ShapeLibraryViewModel(IContainer container)
            : this(
                  container,
                  PreferencesManager.Instance.Preferences.ShapeLibraryPreferences.ShapeFolderPath,
                  PreferencesManager.Instance.Preferences.ShapeLibraryPreferences.ImageFolderPath)
        {
            try
            {
                this._powerPointComponent = container.Resolve<IPowerPointComponent>();
            }
            catch (Exception)
            {
                this._wordComponent = container.Resolve<IWordComponent>();
            }
        }

        /// <summary>
        /// The cast must match the application type, or it throws after the base constructor has
        /// already wired Roots. In this path invokeOutOfProc stays true, so the folders are always
        /// scanned.
        /// </summary>
        public ShapeLibraryViewModel(IOfficeComponent officeComponent, OfficeApplicationType officeApplicationType, 
            string shapePath, string imagePath)
            : base(
                  officeComponent,
                  officeApplicationType,
                  fileStructureInMemoryHolder,
                  ShapesInMemoryHolder.Instance,
                  shapePath,
                  imagePath)
        {
            this._officeApplicationType = officeApplicationType;
            if (officeApplicationType == OfficeApplicationType.PowerPoint)
            {
                this._powerPointComponent = (IPowerPointComponent)officeComponent;
            }
            else
            {
                this._wordComponent = (IWordComponent)officeComponent;
            }

            this.LoadShapesAndImages(shapePath, imagePath);
        }

        public ShapeLibraryViewModel(IContainer container, string shapePath, string imagePath)
            : base(
                  container,
                  fileStructureInMemoryHolder,
                  ShapesInMemoryHolder.Instance,
                  shapePath,
                  imagePath)
        {
            // Initialize the PowerPoint application object.
            // If not able to do this, then the code won't 
            // be able to create shapes/images in PowerPoint.

            try
            {
                // TryResolve leaves _pptApp null when no PowerPoint application is registered,
                // which selects the Word branch.
                container.TryResolve(out this._pptApp);
                if (this._pptApp != null)
                {
                    this._powerPointComponent = container.Resolve<IPowerPointComponent>();
                }
                else
                {
                    this._wordApp = container.Resolve<Word.Application>();
                    if (this._wordApp != null)
                    {
                        this._wordComponent = container.Resolve<IWordComponent>();
                    }
                }
            }
            catch (Exception e)
            {
                e.Log(System.Reflection.MethodInfo.GetCurrentMethod());
                // Returning here skips the preferences subscription and the initial load, so Roots
                // keeps whatever the base constructor assigned.
                return;
            }

            // Register for update settings event.
            IEventService eventService;
            if (container.TryResolve(out eventService))
            {
                // Each PreferencesUpdated event rescans using the current folder preferences;
                // instances that also implement ILogoLibraryViewModel read the logo library's
                // folders.
                eventService.Subscribe(
                    "PreferencesUpdated",
                    "PreferenceView",
                    obj =>
                    {
                        // The Logo Library reloads its own folders.
                        var preferences = this is ILogoLibraryViewModel
                            ? PreferencesManager.Instance.Preferences.LogoLibraryPreferences
                            : PreferencesManager.Instance.Preferences.ShapeLibraryPreferences;
                        this.LoadShapesAndImages(preferences.ShapeFolderPath, preferences.ImageFolderPath);
                    });
            }

            // By default, load shapes and images.
            this.LoadShapesAndImages(shapePath, imagePath);
            return;
        }

        /// <summary>
        /// Shapes root first, images root second. Example: PowerPoint at version 11 scans only
        /// *.ppt and *.pot, while version 12 or a Word host scans all seven presentation patterns.
        /// </summary>
        private void LoadShapesAndImages(string shapePath, string imagePath)
        {
            // Load the shape libraary view model.
            string[] fileExtensions = { "*.ppt", "*.pot" };
            // Stays 0 when Word's version string does not parse, and 0 <= 11 then forces an
            // out-of-process rescan.
            var okVersion = 0d;
            // Only the container branches can clear this flag, so only they can reuse the shared
            // tree.
            var invokeOutOfProc = true;
            try
            {
                if (this._officeApplicationType != null)
                {
                    if (this._officeApplicationType == OfficeApplicationType.PowerPoint)
                    {
                        if ((int)this._powerPointComponent.OfficeVersion > 11)
                        {
                            fileExtensions = new[]
                                             { "*.ppt", "*.pot", "*.pptx", "*.potx", "*.pptm", "*.potm", "*.odp" };
                        }
                    }
                    else if (this._officeApplicationType == OfficeApplicationType.Word)
                    {
                        fileExtensions = new[]
                                         { "*.ppt", "*.pot", "*.pptx", "*.potx", "*.pptm", "*.potm", "*.odp" };
                    }
                }
                else if (this._pptApp != null)
                {
                    okVersion = this._powerPointComponent.OfficeVersion;
                    if (okVersion > 11)
                    {
                        fileExtensions = new[] { "*.ppt", "*.pot", "*.pptx", "*.potx", "*.pptm", "*.potm", "*.odp" };
                    }
                    if (this._powerPointComponent != null)
                    {
                        // The macro result is cast to bool; a failing macro or a non-bool result
                        // throws, and the catch keeps the rescan path.
                        invokeOutOfProc = (bool)this._powerPointComponent.RunMacro("InvokeOutOfProc")
                                          || okVersion <= 11;
                    }
                }
                else if (this._wordApp != null)
                {
                    double.TryParse(this._wordApp.Version, out okVersion);
                    fileExtensions = new[] { "*.ppt", "*.pot", "*.pptx", "*.potx", "*.pptm", "*.potm", "*.odp" };
                    if (this._wordComponent != null)
                    {
                        invokeOutOfProc = (bool)this._wordComponent.RunMacro("InvokeOutOfProc")
                                          || okVersion <= 11;
                    }
                }
            }
            catch (Exception e)
            {
                e.Log(System.Reflection.MethodInfo.GetCurrentMethod());
                invokeOutOfProc = true;
            }

            // In-process with a tree already in memory, the existing Roots shared through the
            // holder are kept as they are.
            if (!invokeOutOfProc && fileStructureInMemoryHolder.isInitialized())
            {
                return;
            }

            // CreateDirectoryInfo returns null for a missing or unreadable folder, or one with no
            // matching files; the empty item still gives the tree a labelled root.
            var templateRoot = CreateDirectoryInfo(shapePath, fileExtensions) ?? new TreeItemViewModel<FileSystemInfo>();
            templateRoot.Text = "Shapes";

            try
            {
                // A failure while labelling is logged, and loading continues with whatever labels
                // were already set.
                MarkSubDirectoriesShapes(templateRoot);
            }
            catch (Exception e)
            {
                e.Log(System.Reflection.MethodInfo.GetCurrentMethod());
            }

            // Load the image library view model.
            var imageRootTreeItem = 
                CreateDirectoryInfo(
                    imagePath,
                    new[] { "*.jpg", "*.jpeg", "*.bmp", "*.png", "*.gif", "*.emf", "*.wmf" }) ?? new TreeItemViewModel<FileSystemInfo>();
            imageRootTreeItem.Text = "Images";

            // Add new shape and image trees in the root of my library structure.
            this.Roots.Clear();
            // Clearing and re-adding raises Roots.CollectionChanged, so the base class detaches
            // its checked-state handler from the old roots and attaches it to these. The base
            // constructor's posted callback then checks Roots[0], which is the shapes root.
            this.Roots.Add(templateRoot);
            this.Roots.Add(imageRootTreeItem);
        }

        /// <summary>
        /// Every node without children (a file, or a folder holding none) renames its parent to
        /// "Shapes". Example: root/Set/a.pptx recurses into Set, finds a.pptx without children, and
        /// so sets Set.Text to "Shapes".
        /// </summary>
        public static void MarkSubDirectoriesShapes(TreeItemViewModel<FileSystemInfo> templateRoot)
        {
            // Recursively call function if any shapes
            // subdirectories exist.
            if (templateRoot.Children == null || templateRoot.Children.Count <= 0)
            {
                return;
            }

            foreach (var subTemplateRoot in templateRoot.Children)
            {
                if (subTemplateRoot.Children != null && subTemplateRoot.Children.Count > 0)
                {
                    MarkSubDirectoriesShapes(subTemplateRoot);
                }
                else
                {
                    if (subTemplateRoot.Parent != null)
                    {
                        subTemplateRoot.Parent.Text = "Shapes";
                    }
                }
            }
        }

        protected override FileSystemViewModel CreateFileSystemViewModel(TreeItemViewModel<FileSystemInfo> treeItem)
        {
            // Only the immediate parent's label is compared, so any file whose folder was labelled
            // by MarkSubDirectoriesShapes gets a shape view model, and every other file gets an
            // image view model.
            if (treeItem.Parent.Text == "Shapes")
            {
                return new ShapeFileSystemViewModel(treeItem.Item, this._powerPointComponent, this._wordComponent);
            }
            else
            {
                return new ImageFileSystemViewModel(treeItem.Item, this._powerPointComponent, this._wordComponent);
            }
        }

        #region Coommon Logic
        public void Dispose()
        {
            // Only suppresses finalization; this method releases nothing and unsubscribes no
            // events.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
