/*
 * Tests for the slide library pane, run against a live PowerPoint instance and real folders on
 * disk. Each test points the slide library preferences at new folders and builds the view model
 * through the post queue. It then runs the queue so the posted work completes before the asserts.
 * The first test checks which files the folder trees list. The second checks how a file's slides
 * are read, shared between view models and cached.
 */
namespace Talrotro.OfficeTools.MediaLibrary.Tests
{
    using System.IO;
    using System.Linq;
    using Talrotro.OfficeTools.Infrastructure.Common.Contracts;
    using Talrotro.OfficeTools.Infrastructure.Office.Types;
    using Talrotro.OfficeTools.Infrastructure.Preferences;
    using Talrotro.OfficeTools.MediaLibrary.ViewModels;
    using Talrotro.Util.ServiceAdapters;
    using Xunit;
    using PowerPoint = Microsoft.Office.Interop.PowerPoint;

    public class SlideLibraryTests
    {
        /// <summary>
        /// Build constructs a view model on the queue, and the tests compare the count that Run
        /// returns with the work they expect to have been posted.
        /// </summary>
        private readonly PostQueue _ui = new PostQueue();
        private readonly Folders _folders = new Folders();
        private readonly PowerPoint.Application _powerPoint = new PowerPoint.ApplicationClass();
        /// <summary>
        /// Set by StartPane and passed to later view models, so that they use the same component as
        /// the pane.
        /// </summary>
        private SmartClientPowerPointComponent _component;

        // Starts the pane as SlideLibraryView does.
        private SlideLibraryViewModel StartPane(string templateFolder, string presentationFolder)
        {
            // The preferences belong to a shared singleton, so the paths set here stay in place
            // for panes built later, such as ownPane below.
            var preferences = PreferencesManager.Instance.Preferences.SlideLibraryPreferences;
            preferences.TemplateFolderPath = templateFolder;
            preferences.PresentationFolderPath = presentationFolder;
            this._component = new SmartClientPowerPointComponent(new SmartClientHostAdapter(this._powerPoint, this._ui, null));
            return this._ui.Build(() => new SlideLibraryViewModel(this._component));
        }

        [Fact]
        public void TreesListTemplatesAndPresentations()
        {
            var pane = this.StartPane(
                this._folders.Folder("Templates", "brand.potx", "notes.txt"),
                this._folders.Folder("Presentations", "q1.ppt", "q2.pptx"));

            Assert.Equal(new[] { "Templates", "Presentations" }, pane.Roots.Select(root => root.Text));
            // notes.txt is left out, so the tree lists only brand.potx from the Templates folder.
            Assert.Equal(new[] { "brand.potx" }, pane.Roots[0].Children.Select(child => child.Item.Name));
            Assert.Equal(new[] { "q1.ppt", "q2.pptx" }, pane.Roots[1].Children.Select(child => child.Item.Name));

            // Built without a container, the pane reads the same folders through its own PowerPoint.
            var ownPane = this._ui.Build(() => new SlideLibraryViewModel((IContainer)null));
            Assert.Equal(new[] { "q1.ppt", "q2.pptx" }, ownPane.Roots[1].Children.Select(child => child.Item.Name));
        }

        [Fact]
        public void SlidesOfACheckedFileAreReadWithoutAWindowCachedAndKeptInProcess()
        {
            var templates = this._folders.Folder("Templates");
            var file = Path.Combine(templates, "deck.pptx");
            // The three arrays give the three slides whose thumbnails Run counts below.
            Folders.WritePresentation(file, new[] { "sp" }, new[] { "pic" }, new string[0]);
            var presentations = this._folders.Folder("Presentations");
            var pane = this.StartPane(templates, presentations);

            // One thumbnail a slide; each stops at WPF's bitmaps.
            Assert.Equal(3, this._ui.Run());
            // Reading the slides must open no window and leave no presentation open.
            Assert.Null(this._powerPoint.ActivePresentation);
            Assert.Equal(0, this._powerPoint.Presentations.Count);

            var first = Assert.IsType<SlideFileSystemViewModel>(pane.Selections.Single());
            var second = this._ui.Build(() => new SlideFileSystemViewModel(new FileInfo(file), this._component));
            // A second view model of the same file gets the same Items instance, so slides already
            // read are kept in memory.
            Assert.Same(first.Items, second.Items);

            // A file of the same name in the other folder is read on its own.
            var sameName = Path.Combine(presentations, "deck.pptx");
            Folders.WritePresentation(sameName, new[] { "sp" });
            var third = this._ui.Build(() => new SlideFileSystemViewModel(new FileInfo(sameName), this._component));
            // The same file name in the other folder gets its own Items, which shows that entries
            // are not shared by name.
            Assert.NotSame(first.Items, third.Items);
            Assert.Equal(1, this._ui.Run());

            // A file not yet in memory is cached after its posted thumbnails.
            var other = Path.Combine(templates, "other.pptx");
            Folders.WritePresentation(other, new[] { "sp" });
            this._ui.Build(() => new SlideFileSystemViewModel(new FileInfo(other), this._component));
            // No cache file exists yet, because it is written only when the posted thumbnails run.
            Assert.Empty(Directory.GetFiles(this._folders.Root, "*other.pptx.*.cached", SearchOption.AllDirectories));
            Assert.Equal(1, this._ui.Run());
            Assert.Single(Directory.GetFiles(this._folders.Root, "*other.pptx.*.cached", SearchOption.AllDirectories));
        }
    }
}
