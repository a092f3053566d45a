/*
 * Tests that the Logo Library's two trees are read from the Logo Library folders and not from the
 * Shape Library ones. The trees are expected to reload after a preferences update, and a pane
 * hosted in Word is expected to get its trees through the Word component. The container registers
 * itself as the event service, so the test can raise the update with UpdatePreferences.
 * Preferences come from the process-wide PreferencesManager.Instance, so each value set here stays
 * set for the Word pane at the end.
 */
namespace Talrotro.OfficeTools.MediaLibrary.Tests
{
    using System.Linq;
    using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
    using Talrotro.OfficeTools.Infrastructure.Office.Types;
    using Talrotro.OfficeTools.Infrastructure.Preferences;
    using Talrotro.OfficeTools.Infrastructure.Services.Contracts;
    using Talrotro.OfficeTools.MediaLibrary.ViewModels.LogoLibrary;
    using Talrotro.Util.ServiceAdapters;
    using Xunit;
    using PowerPoint = Microsoft.Office.Interop.PowerPoint;
    using Word = Microsoft.Office.Interop.Word;

    public class LogoLibraryTests
    {
        private readonly PostQueue _ui = new PostQueue();
        private readonly Folders _folders = new Folders();

        [Fact]
        public void TreesComeFromTheLogoFoldersAndReloadWhenPreferencesAreUpdated()
        {
            var preferences = PreferencesManager.Instance.Preferences;
            // The Shape Library folders hold different files, so a tree that read the wrong
            // preferences would show arrows.pptx or photo.png.
            preferences.ShapeLibraryPreferences.ShapeFolderPath = this._folders.Folder("Shapes", "arrows.pptx");
            preferences.ShapeLibraryPreferences.ImageFolderPath = this._folders.Folder("Images", "photo.png");
            preferences.LogoLibraryPreferences.ShapeFolderPath = this._folders.Folder("LogoShapes", "logos.pptx");
            preferences.LogoLibraryPreferences.ImageFolderPath = this._folders.Folder("LogoImages", "brand.png");
            var powerPoint = new PowerPoint.ApplicationClass();
            var container = new TestContainer();
            container
                .Register<PowerPoint.Application>(powerPoint)
                .Register<IPowerPointComponent>(new SmartClientPowerPointComponent(new SmartClientHostAdapter(powerPoint, this._ui, null)))
                .Register<IEventService>(container);

            // Build makes the PostQueue the current synchronization context while the constructor
            // runs.
            var pane = this._ui.Build(() => new LogoLibraryViewModel(container));
            // Roots[0] is the shape tree and Roots[1] the image tree; both are filled without
            // running the queue.
            Assert.Equal(new[] { "logos.pptx" }, pane.Roots[0].Children.Select(child => child.Item.Name));
            Assert.Equal(new[] { "brand.png" }, pane.Roots[1].Children.Select(child => child.Item.Name));

            // Only the image folder changes, so only the second tree is expected to change.
            preferences.LogoLibraryPreferences.ImageFolderPath = this._folders.Folder("NewLogoImages", "new.png");
            container.UpdatePreferences();
            Assert.Equal(new[] { "logos.pptx" }, pane.Roots[0].Children.Select(child => child.Item.Name));
            Assert.Equal(new[] { "new.png" }, pane.Roots[1].Children.Select(child => child.Item.Name));

            // In Word, where the container holds no PowerPoint, the trees come through the Word component.
            var word = new Word.Application();
            var wordContainer = new TestContainer()
                .Register(word)
                .Register<IWordComponent>(new SmartClientWordComponent(new SmartClientHostAdapter(word, this._ui, null)));
            // No IEventService is registered here, and only the shape tree is checked.
            var wordPane = this._ui.Build(() => new LogoLibraryViewModel(wordContainer));
            Assert.Equal(new[] { "logos.pptx" }, wordPane.Roots[0].Children.Select(child => child.Item.Name));
        }
    }
}
