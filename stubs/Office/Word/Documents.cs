// Stand-in for Microsoft.Office.Interop.Word: the open documents.
namespace Microsoft.Office.Interop.Word
{
    using System.Collections.Generic;
    using System.IO;

    public class Documents
    {
        private readonly Application _application;
        private readonly List<Document> _documents = new List<Document>();

        internal Documents(Application application)
        {
            this._application = application;
        }

        // Adds a new, visible document.
        public Document Add()
        {
            return this.Show(new Document(this, "Document" + (this._documents.Count + 1)), true);
        }

        /// <summary>
        /// ReadOnly is ignored and nothing is read from the file here. Word opens the file's
        /// contents and reports a missing file with a COM error.
        /// </summary>
        public Document Open(object FileName, object ReadOnly = null, object Visible = null)
        {
            var file = new FileInfo((string)FileName);
            if (!file.Exists)
            {
                throw new FileNotFoundException("The document cannot be found.", file.FullName);
            }

            return this.Show(new Document(this, file.Name), Visible == null || (bool)Visible);
        }

        private Document Show(Document document, bool visible)
        {
            this._documents.Add(document);
            if (visible)
            {
                this._application.ActiveDocument = document;
            }

            return document;
        }

        internal void Remove(Document document)
        {
            this._documents.Remove(document);
            if (this._application.ActiveDocument == document)
            {
                this._application.ActiveDocument = null;
            }
        }
    }
}
