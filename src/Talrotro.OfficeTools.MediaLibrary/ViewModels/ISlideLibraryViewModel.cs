namespace Talrotro.OfficeTools.MediaLibrary.ViewModels
{
    // The name the host resolves the Slide Library's view model by.
    public interface ISlideLibraryViewModel
    {
    }
}
