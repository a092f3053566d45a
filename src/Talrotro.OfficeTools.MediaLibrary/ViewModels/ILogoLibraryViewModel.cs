namespace Talrotro.OfficeTools.MediaLibrary.ViewModels
{
    // The name the host resolves the Logo Library's view model by.
    public interface ILogoLibraryViewModel
    {
    }
}
