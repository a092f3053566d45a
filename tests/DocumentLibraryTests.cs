/*
 * Tests that the Document Library's tree lists only the files in the document folder that the
 * running Word version can open. StartPane registers a Word application object of the given
 * version and a SmartClientWordComponent in a TestContainer, and builds the view model while the
 * PostQueue is the current synchronization context. The queued work is never run here, so the tree
 * is expected to be complete straight after construction.
 */
namespace Talrotro.OfficeTools.MediaLibrary.Tests
{
    using System.Linq;
    using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
    using Talrotro.OfficeTools.Infrastructure.Office.Types;
    using Talrotro.OfficeTools.Infrastructure.Preferences;
    using Talrotro.OfficeTools.MediaLibrary.ViewModels;
    using Talrotro.Util.ServiceAdapters;
    using Xunit;
    using Word = Microsoft.Office.Interop.Word;

    public class DocumentLibraryTests
    {
        private readonly PostQueue _ui = new PostQueue();
        private readonly Folders _folders = new Folders();

        // Starts the pane's view model as the host does, through its container.
        private DocumentLibraryViewModel StartPane(string wordVersion)
        {
            var word = new Word.Application { Version = wordVersion };
            var container = new TestContainer()
                .Register(word)
                .Register<IWordComponent>(new SmartClientWordComponent(new SmartClientHostAdapter(word, this._ui, null)));
            return this._ui.Build(() => new DocumentLibraryViewModel(container));
        }

        [Fact]
        public void TreeListsTheDocumentsThatTheWordVersionOpens()
        {
            // The folder gets a .doc, a .docx, a .dotx, a ~-prefixed .docx and a .txt, all empty.
            PreferencesManager.Instance.Preferences.DocumentPreferences.DocumentPath =
                this._folders.Folder("Documents", "letter.doc", "report.docx", "form.dotx", "~report.docx", "notes.txt");

            var oldPane = this.StartPane("11.0");
            // The single root takes the folder's name as its text.
            Assert.Equal("Documents", oldPane.Roots.Single().Text);
            // Version 11.0 is expected to list only the .doc file.
            Assert.Equal(new[] { "letter.doc" }, oldPane.Roots[0].Children.Select(child => child.Item.Name));

            var pane = this.StartPane("16.0");
            // At 16.0 the .docx and .dotx files join it, in name order, while ~report.docx and
            // notes.txt stay out.
            Assert.Equal(new[] { "form.dotx", "letter.doc", "report.docx" }, pane.Roots[0].Children.Select(child => child.Item.Name));
        }
    }
}
