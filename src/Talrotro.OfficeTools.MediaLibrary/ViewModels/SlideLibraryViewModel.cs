/*
 * Sets up the slide library. It obtains a PowerPoint component and builds two root folders,
 * Templates and Presentations, from the preference paths. It also creates a
 * SlideFileSystemViewModel for a chosen tree item. When an event service is available, the roots
 * are rebuilt on each PreferencesUpdated event. All instances share one static file-structure
 * holder and the slides holder singleton.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using Talrotro.OfficeTools.Infrastructure.Common.Contracts;
using Talrotro.OfficeTools.Infrastructure.Common.Extensions;
using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
using Talrotro.OfficeTools.Infrastructure.Office.Types;
using Talrotro.OfficeTools.Infrastructure.Preferences;
using Talrotro.OfficeTools.Infrastructure.Services.Contracts;
using Talrotro.OfficeTools.MediaLibrary.Caching;
using Talrotro.Util.ServiceAdapters;
using Microsoft.Office.Interop.PowerPoint;

namespace Talrotro.OfficeTools.MediaLibrary.ViewModels
{
    public class SlideLibraryViewModel : LibraryViewModel, ISlideLibraryViewModel, IDisposable
    {
        private readonly IPowerPointComponent _powerPointComponent;
        private readonly Application _app;

        /// <summary>
        /// Static, so the file structure read by one instance is visible to every later instance.
        /// </summary>
        private static FileStructureInMemoryHolder fileStructureInMemoryHolder = new FileStructureInMemoryHolder();

        public SlideLibraryViewModel(IContainer container) : base(container, fileStructureInMemoryHolder, SlidesInMemoryHolder.Instance, PreferencesManager.Instance.Preferences.SlideLibraryPreferences.TemplateFolderPath, PreferencesManager.Instance.Preferences.SlideLibraryPreferences.PresentationFolderPath)
        {
            if (container != null)
            {
                try
                {
                    _powerPointComponent = container.Resolve<IPowerPointComponent>();
                    _app = container.Resolve<Application>();
                }
                catch (Exception ex)
                {
                    ex.Log(MethodInfo.GetCurrentMethod());
                    // A failed resolve returns before the subscription, the fallbacks and
                    // DeserializePreferences, so Roots is not populated.
                    return;
                }


                if (container.TryResolve(out IEventService eventService))
                {
                    eventService.Subscribe("PreferencesUpdated", "PreferenceView", obj => DeserializePreferences());
                }
            }

            if (_app == null)
                _app = new ApplicationClass();
            if (_powerPointComponent == null)
                _powerPointComponent = new SmartClientPowerPointComponent(new SmartClientHostAdapter(_app, SynchronizationContext, null));

            DeserializePreferences();
        }

        public SlideLibraryViewModel(IOfficeComponent officeComponent) : base(officeComponent, OfficeApplicationType.PowerPoint, fileStructureInMemoryHolder, SlidesInMemoryHolder.Instance, PreferencesManager.Instance.Preferences.SlideLibraryPreferences.TemplateFolderPath, PreferencesManager.Instance.Preferences.SlideLibraryPreferences.PresentationFolderPath)
        {
            // The cast throws if officeComponent is not a PowerPoint component.
            _powerPointComponent = (IPowerPointComponent)officeComponent;
            DeserializePreferences();
        }

        private void DeserializePreferences()
        {
            // The paths are read fresh on each call, so a rebuild after a preferences update uses
            // the new folders.
            var templateFolderPath = PreferencesManager.Instance.Preferences.SlideLibraryPreferences.TemplateFolderPath;
            var presentationFolderPath = PreferencesManager.Instance.Preferences.SlideLibraryPreferences.PresentationFolderPath;
            var mediaFilePatterns = new[] { "*.ppt", "*.pot" };
            // Versions above 11 also list the XML-based, macro-enabled and .odp formats.
            if (_powerPointComponent.OfficeVersion > 11)
            {
                mediaFilePatterns = new[] { "*.ppt", "*.pot", "*.pptx", "*.potx", "*.pptm", "*.potm", "*.odp" };
            }

            // A null result becomes an empty node, so both roots are always present.
            var templateRootFolder = CreateDirectoryInfo(templateFolderPath, mediaFilePatterns) ?? new TreeItemViewModel<FileSystemInfo>();
            templateRootFolder.Text = "Templates";

            var presentationRootFolder = CreateDirectoryInfo(presentationFolderPath, mediaFilePatterns) ?? new TreeItemViewModel<FileSystemInfo>();
            presentationRootFolder.Text = "Presentations";

            // Set the Roots with above folders
            Roots.Clear();
            // Roots was cleared first so a rebuild replaces the old roots. Templates always comes
            // first and Presentations second.
            Roots.Add(templateRootFolder);
            Roots.Add(presentationRootFolder);
        }

        /// <summary>
        /// Each tree item gets a slide view model that shares this library's PowerPoint component.
        /// </summary>
        protected override FileSystemViewModel CreateFileSystemViewModel(TreeItemViewModel<FileSystemInfo> treeItem) => new SlideFileSystemViewModel(treeItem.Item, _powerPointComponent);

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
