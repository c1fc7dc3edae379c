using IniParser;
using IniParser.Model;
using System.Linq;

namespace MyLibrary.Helpers
{
    /// <summary>
    /// Reads Firefox's profiles.ini: its sections ([Profile0], [General], ...) and their entries.
    /// </summary>
    public class FireFox_Profile
    {
        private readonly IniData data;

        /// <summary>
        /// Reads the file at once; a missing file throws.
        /// </summary>
        public FireFox_Profile(string iniPath)
        {
            data = new FileIniDataParser().ReadFile(iniPath);
        }

        public string[] GetSectionNames()
        {
            return data.Sections.Select(section => section.SectionName).ToArray();
        }

        /// <summary>
        /// The entry names of the section; null when the file has no such section.
        /// </summary>
        public string[] GetEntryNames(string section)
        {
            return data.Sections.ContainsSection(section) ? data[section].Select(entry => entry.KeyName).ToArray() : null;
        }

        /// <summary>
        /// The entry's value; null when the section or entry is absent.
        /// </summary>
        public object GetEntryValue(string section, string entry)
        {
            return data.Sections.ContainsSection(section) ? data[section][entry] : null;
        }
    }
}
