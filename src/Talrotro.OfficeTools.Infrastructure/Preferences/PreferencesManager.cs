/*
 * Loads the preferences once per process, on the first access of Instance, and keeps them in
 * memory. A missing or unreadable file leaves fresh defaults in place.
 */
namespace Talrotro.OfficeTools.Infrastructure.Preferences
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Xml.Serialization;
    using Talrotro.OfficeTools.Infrastructure.Common.Extensions;

    // Reads the user's OfficeTools preferences once, from
    // %APPDATA%\Talrotro\OfficeTools\Preferences.xml.
    public class PreferencesManager
    {
        /// <summary>
        /// Lazy's default mode is thread-safe, so concurrent first reads still build only one
        /// manager.
        /// </summary>
        private static readonly Lazy<PreferencesManager> instance =
            new Lazy<PreferencesManager>(() => new PreferencesManager());

        private PreferencesManager()
        {
            // Defaults are set first so the object is usable when the file is missing or
            // deserialization throws.
            this.Preferences = new Preferences();

            var fileName = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Talrotro",
                "OfficeTools",
                "Preferences.xml");
            if (!File.Exists(fileName))
            {
                return;
            }

            try
            {
                using (var stream = File.OpenRead(fileName))
                {
                    this.Preferences = (Preferences)new XmlSerializer(typeof(Preferences)).Deserialize(stream);
                }
            }
            catch (Exception e)
            {
                // A malformed file is only logged. The defaults stay, because the assignment above
                // never ran.
                e.Log(MethodBase.GetCurrentMethod());
            }
        }

        public static PreferencesManager Instance
        {
            get { return instance.Value; }
        }

        public Preferences Preferences { get; set; }
    }
}
