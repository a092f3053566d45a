/*
 * Groups each library's folder settings into the root object that PreferencesManager deserializes.
 */
namespace Talrotro.OfficeTools.Infrastructure.Preferences
{
    public class Preferences
    {
        /// <summary>
        /// Every group starts non-null. XmlSerializer runs this constructor too, so a group missing
        /// from the file stays an empty default.
        /// </summary>
        public Preferences()
        {
            this.ShapeLibraryPreferences = new ShapeLibraryPreferences();
            this.LogoLibraryPreferences = new ShapeLibraryPreferences();
            this.SlideLibraryPreferences = new SlideLibraryPreferences();
            this.DocumentPreferences = new DocumentPreferences();
        }

        public ShapeLibraryPreferences ShapeLibraryPreferences { get; set; }

        public ShapeLibraryPreferences LogoLibraryPreferences { get; set; }

        public SlideLibraryPreferences SlideLibraryPreferences { get; set; }

        public DocumentPreferences DocumentPreferences { get; set; }
    }
}
