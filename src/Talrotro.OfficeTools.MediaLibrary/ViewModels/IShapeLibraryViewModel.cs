namespace Talrotro.OfficeTools.MediaLibrary.ViewModels
{
    // The name the host resolves the Shape Library's view model by.
    public interface IShapeLibraryViewModel
    {
    }
}
