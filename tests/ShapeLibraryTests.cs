/*
 * Tests the Shape Library pane from end to end against the PowerPoint and Word application
 * objects. It covers which files the trees list for each PowerPoint version, how checking items
 * fills Selections, how a presentation's shapes are read, cached and shared between view models,
 * how a Word pane rents PowerPoint, and what an unreadable file leaves behind. StartPane sets the
 * shared preferences, wraps the application in a SmartClientHostAdapter on the PostQueue, and
 * picks the PowerPoint or Word component from the type the adapter reports. Work the view models
 * post runs only on _ui.Run, which returns how many callbacks stopped for lack of WPF.
 */
namespace Talrotro.OfficeTools.MediaLibrary.Tests
{
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
    using Talrotro.OfficeTools.Infrastructure.Office.Types;
    using Talrotro.OfficeTools.Infrastructure.Preferences;
    using Talrotro.OfficeTools.MediaLibrary.ViewModels;
    using Talrotro.OfficeTools.MediaLibrary.ViewModels.ShapeLibrary;
    using Talrotro.Util.ServiceAdapters;
    using Xunit;
    using PowerPoint = Microsoft.Office.Interop.PowerPoint;
    using Word = Microsoft.Office.Interop.Word;

    public class ShapeLibraryTests
    {
        private readonly PostQueue _ui = new PostQueue();
        private readonly Folders _folders = new Folders();
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own PowerPoint; the
        /// first test changes its Version between panes.
        /// </summary>
        private readonly PowerPoint.Application _powerPoint = new PowerPoint.ApplicationClass();

        // Starts the pane as ShapeLibraryView does, in the window of an Office application.
        private ShapeLibraryViewModel StartPane(object application, string shapeFolder, string imageFolder, out IOfficeComponent component)
        {
            // These preferences are process-wide, so every pane reads whatever the last call set;
            // the assembly attribute in PostQueue.cs keeps tests from running in parallel.
            var preferences = PreferencesManager.Instance.Preferences.ShapeLibraryPreferences;
            preferences.ShapeFolderPath = shapeFolder;
            preferences.ImageFolderPath = imageFolder;
            var adapter = new SmartClientHostAdapter(application, this._ui, null);
            component = adapter.OfficeApplicationType == OfficeApplicationType.PowerPoint
                ? (IOfficeComponent)new SmartClientPowerPointComponent(adapter)
                : new SmartClientWordComponent(adapter);
            // Copied to a local because a lambda cannot use an out parameter.
            var officeComponent = component;
            return this._ui.Build(() => new ShapeLibraryViewModel(officeComponent, adapter.OfficeApplicationType));
        }

        private static string[] Names(TreeItemViewModel<FileSystemInfo> item)
        {
            return item.Children.Select(child => child.Item.Name).ToArray();
        }

        [Fact]
        public void TreesListShapeAndImageFilesAndCheckingAFileSelectsIt()
        {
            var shapes = this._folders.Folder("Shapes");
            // The '/' in these names makes Arrows and Empty inside Shapes; Empty holds only a .txt
            // file.
            this._folders.Folder("Shapes/Arrows", "arrows.ppt", "arrows.pptx", "~arrows.pptx", "notes.txt");
            this._folders.Folder("Shapes/Empty", "notes.txt");
            var images = this._folders.Folder("Images", "logo.png");
            IOfficeComponent component;

            this._powerPoint.Version = "11.0";
            var oldPane = this.StartPane(this._powerPoint, shapes, images, out component);
            // At 11.0 only the .ppt file is listed, and Empty is expected to leave no node,
            // because the root has a single child.
            Assert.Equal(new[] { "arrows.ppt" }, Names(oldPane.Roots[0].Children.Single()));

            this._powerPoint.Version = "16.0";
            var pane = this.StartPane(this._powerPoint, shapes, images, out component);
            Assert.Equal(new[] { "Shapes", "Images" }, pane.Roots.Select(root => root.Text));
            var arrows = pane.Roots[0].Children.Single();
            Assert.Equal("Arrows", arrows.Item.Name);
            // The folder node's Item is the Arrows directory, yet its Text is the root's name.
            Assert.Equal("Shapes", arrows.Text);
            // At 16.0 the .pptx file joins it, while ~arrows.pptx and notes.txt stay out.
            Assert.Equal(new[] { "arrows.ppt", "arrows.pptx" }, Names(arrows));

            // The first root is checked at start: its files are selected.
            this._ui.Run();
            Assert.True(pane.Roots[0].IsChecked);
            Assert.Equal(new[] { "arrows.ppt", "arrows.pptx" }, pane.Selections.Select(selection => selection.Text));
            // Shape files become ShapeFileSystemViewModel selections.
            Assert.All(pane.Selections, selection => Assert.IsType<ShapeFileSystemViewModel>(selection));

            // Unchecking takes effect at once, without running the queue.
            arrows.Children.First().IsChecked = false;
            Assert.Equal(new[] { "arrows.pptx" }, pane.Selections.Select(selection => selection.Text));

            // Checked, unchecked and checked again before the posted work runs: selected once.
            var logo = pane.Roots[1].Children.Single();
            logo.IsChecked = true;
            logo.IsChecked = false;
            logo.IsChecked = true;
            // All three toggles are queued; after they run, Assert.Single requires exactly one
            // image selection.
            this._ui.Run();
            var image = Assert.Single(pane.Selections.OfType<ImageFileSystemViewModel>());
            // The image selection's Text is the file name without its extension.
            Assert.Equal("logo", image.Text);
        }

        [Fact]
        public void ShapesOfACheckedFileAreReadThroughPowerPointCachedAndKeptInProcess()
        {
            var shapes = this._folders.Folder("Shapes");
            var file = Path.Combine(shapes, "basic.pptx");
            // Two slides: sp, pic and cxnSp on the first, grpSp and graphicFrame on the second,
            // five shapes in all.
            Folders.WritePresentation(file, new[] { "sp", "pic", "cxnSp" }, new[] { "grpSp", "graphicFrame" });
            IOfficeComponent component;
            var pane = this.StartPane(this._powerPoint, shapes, this._folders.Folder("Images"), out component);

            // One thumbnail for each shape but the line; each stops at WPF's bitmaps.
            Assert.Equal(4, this._ui.Run());
            // Every presentation opened to read the file has been closed again.
            Assert.Equal(0, this._powerPoint.Presentations.Count);

            // basic.pptx is the only shape file, so it is the only selection.
            var first = pane.Selections.Single();
            // A second view model for the same file is expected to share the first one's Items
            // collection rather than read the file again.
            var second = this._ui.Build(() => new ShapeFileSystemViewModel(new FileInfo(file), (IPowerPointComponent)component, null));
            Assert.Same(first.Items, second.Items);

            // A file not yet in memory is cached after its posted thumbnails.
            var other = Path.Combine(shapes, "other.pptx");
            Folders.WritePresentation(other, new[] { "sp" });
            this._ui.Build(() => new ShapeFileSystemViewModel(new FileInfo(other), (IPowerPointComponent)component, null));
            // The cache file name holds the source file name, then another part, then .cached.
            Assert.Empty(Directory.GetFiles(this._folders.Root, "*other.pptx.*.cached", SearchOption.AllDirectories));
            // other.pptx has one shape, so one callback stops at WPF.
            Assert.Equal(1, this._ui.Run());
            Assert.Single(Directory.GetFiles(this._folders.Root, "*other.pptx.*.cached", SearchOption.AllDirectories));
        }

        [Fact]
        public void AWordPaneReadsShapesThroughThePowerPointItRents()
        {
            var shapes = this._folders.Folder("Shapes");
            // Two shapes, sp and graphicFrame, and both are expected to produce a thumbnail
            // callback.
            Folders.WritePresentation(Path.Combine(shapes, "word.pptx"), new[] { "sp", "graphicFrame" });
            IOfficeComponent component;
            // The pane isn't kept; the test checks the cache file and the rented PowerPoint.
            this.StartPane(new Word.Application(), shapes, this._folders.Folder("Images"), out component);

            Assert.Equal(2, this._ui.Run());
            Assert.Single(Directory.GetFiles(this._folders.Root, "*word.pptx.*.cached", SearchOption.AllDirectories));

            PowerPoint.Application rented = null;
            // Renting twice hands the same PowerPoint instance to both actions.
            component.RentOfficeApplicationInstance<PowerPoint.Application>(app => rented = app);
            component.RentOfficeApplicationInstance<PowerPoint.Application>(app => Assert.Same(rented, app));
            // The rented PowerPoint is left with no presentations open.
            Assert.Equal(0, rented.Presentations.Count);
        }

        [Fact]
        public void AFileThatOfficeCannotOpenLeavesItsViewModelEmptyAndIsLogged()
        {
            var shapes = this._folders.Folder("Shapes");
            // Text in a .pptx file, so the file cannot be read as a presentation.
            File.WriteAllText(Path.Combine(shapes, "broken.pptx"), "not a presentation");
            var log = new StringWriter();
            // A named listener collects what Trace writes, and it is removed by that name once the
            // queue has run.
            Trace.Listeners.Add(new TextWriterTraceListener(log, "test"));
            IOfficeComponent component;
            var pane = this.StartPane(this._powerPoint, shapes, this._folders.Folder("Images"), out component);

            this._ui.Run();
            Trace.Listeners.Remove("test");

            // broken.pptx is still selected, but its view model holds no items.
            Assert.Empty(pane.Selections.Single().Items);
            // The logged error is expected to name InvalidDataException.
            Assert.Contains("InvalidDataException", log.ToString());
        }
    }
}
