/*
 * Holds the Slide Library's template and presentation folders for serialization.
 */
namespace Talrotro.OfficeTools.Infrastructure.Preferences
{
    public class SlideLibraryPreferences
    {
        public string TemplateFolderPath { get; set; }

        public string PresentationFolderPath { get; set; }
    }
}
