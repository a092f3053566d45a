/*
 * Supplies the Word document library: a single tree root built from the configured document
 * folder, and a DocumentFileSystemViewModel for each tree item, all sharing one Word Application
 * and word component. The root is rebuilt at construction and again on each "PreferencesUpdated"
 * event, with extension filters chosen by the Word version.
 */
namespace Talrotro.OfficeTools.MediaLibrary.ViewModels
{
    using System;
    using System.IO;
    using System.Windows;
    using Infrastructure.Common.Contracts;
    using Infrastructure.Common.Extensions;
    using Infrastructure.Preferences;
    using Infrastructure.Services.Contracts;
    using MediaLibrary.Caching;
    using Infrastructure.Office.Contracts;
    using Util.ServiceAdapters;
    using Util.Threading;
    using System.Reflection;
    using Application = Microsoft.Office.Interop.Word.Application;

    public class DocumentLibraryViewModel : LibraryViewModel, IDocumentLibraryViewModel
    {
        #region Fields

        private readonly IWordComponent _wordComponent;
        private readonly Application _app;

        #endregion Fields

        #region Constructors
        public DocumentLibraryViewModel() : this(null) { }
        /// <summary>
        /// If resolving the word component or the application throws, the constructor logs the
        /// error and returns before subscribing, creating Word or building roots.
        /// </summary>
        public DocumentLibraryViewModel(IContainer container) : base(container, null, null)
        {
            if (container != null)
            {
                try
                {
                    this._wordComponent = container.Resolve<IWordComponent>();
                    this._app = container.Resolve<Application>();
                }
                catch (Exception e)
                {
                    e.Log(MethodBase.GetCurrentMethod());
                    return;
                }
                IEventService eventService;
                if (container.TryResolve(out eventService))
                {
                    // Each preferences update rebuilds the roots from the current document path.
                    eventService.Subscribe("PreferencesUpdated", "PreferenceView", obj => this.DeserializePreferences());
                }
            }

            // Reached without a container, or when the container returned no application; a new
            // Word instance is started in that case.
            if (this._app == null)
            {
                this._app = new Application();
            }
            this.DeserializePreferences();
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Falls back to 14 for a null app, a version that cannot be read, an empty string or text
        /// that double.TryParse rejects. For example, "16.0" parses to 16 under a culture that uses
        /// '.' as the decimal separator.
        /// </summary>
        public static double GetWordVersion(Application app)
        {
            if (app == null)
            {
                return 14;
            }
            string result = string.Empty;
            try { result = app.Version; }
            catch { }
            double retval = 0;
            if (string.IsNullOrEmpty(result))
            {
                retval = 14;
            }
            else if (!double.TryParse(result, out retval))
            {
                retval = 14;
            }
            return retval;
        }

        private void DeserializePreferences()
        {
            string documentPath = PreferencesManager.Instance.Preferences.DocumentPreferences.DocumentPath;
            string[] extensionFilters = new string[] { "*.doc" };
            // Versions above 11 also list docx and dotx, so 14 gives three filters while 11 gives
            // only *.doc.
            if (GetWordVersion(this._app) > 11)
                extensionFilters = new string[] { "*.doc", "*.docx", "*.dotx" };

            // A null result is replaced by an empty tree item, so there is always exactly one
            // root.
            var root = LibraryViewModel.CreateDirectoryInfo(documentPath, extensionFilters) ?? new TreeItemViewModel<FileSystemInfo>();
            root.Text = "Documents";

            this.Roots.Clear();
            this.Roots.Add(root);
        }

        protected override FileSystemViewModel CreateFileSystemViewModel(TreeItemViewModel<FileSystemInfo> treeItem)
        {
            // A new view model for each call; the document is loaded inside its constructor.
            return new DocumentFileSystemViewModel(treeItem.Item, this._app, this._wordComponent);
        }

        #endregion Methods
    }
}
