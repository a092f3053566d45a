namespace Talrotro.OfficeTools.Infrastructure.Preferences
{
    // Folders of the Shape Library, and of the Logo Library.
    public class ShapeLibraryPreferences
    {
        public string ShapeFolderPath { get; set; }

        public string ImageFolderPath { get; set; }
    }
}
