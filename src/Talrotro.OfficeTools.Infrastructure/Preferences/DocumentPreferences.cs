/*
 * Holds the Document Library folder, serialized with the other preferences.
 */
namespace Talrotro.OfficeTools.Infrastructure.Preferences
{
    public class DocumentPreferences
    {
        public string DocumentPath { get; set; }
    }
}
