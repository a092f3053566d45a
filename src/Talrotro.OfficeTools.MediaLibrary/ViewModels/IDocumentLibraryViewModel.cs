namespace Talrotro.OfficeTools.MediaLibrary.ViewModels
{
    // The name the host resolves the Document Library's view model by.
    public interface IDocumentLibraryViewModel
    {
    }
}
