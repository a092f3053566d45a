// Stand-in for Microsoft.Office.Interop.Word: an open document.
namespace Microsoft.Office.Interop.Word
{
    public class Document
    {
        private readonly Documents _documents;

        internal Document(Documents documents, string name)
        {
            this._documents = documents;
            this.Name = name;
            this.Content = new Range();
            this.Shapes = new Shapes();
            this.ActiveWindow = new Window(this.Shapes);
        }

        public string Name { get; private set; }

        public Range Content { get; private set; }

        public Window ActiveWindow { get; private set; }

        public Shapes Shapes { get; private set; }

        public void Close()
        {
            // Takes no SaveChanges argument and saves nothing, unlike Word's Close, which can save
            // first.
            this._documents.Remove(this);
        }
    }
}
