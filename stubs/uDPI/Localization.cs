// Stand-in for the maker's framework: uDPI.Localization (package strings in the current culture).
// Package/Strings*.xml holds <String Name="key" en="text" de="Text"/>; an unknown key reads as itself.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace uDPI.Localization
{
    public delegate void LanguageChangedDelegate(string culture);

    public interface IResourceProvider
    {
        string GetString(string key);
        event LanguageChangedDelegate LanguageChanged;
    }

    public class ResourceProvider : IResourceProvider
    {
        private readonly Dictionary<string, XElement> _Strings = new Dictionary<string, XElement>();

        public ResourceProvider(string packageFolder)
        {
            foreach (var file in Directory.GetFiles(packageFolder, "Strings*.xml")) {
                foreach (var element in XDocument.Load(file).Root.Elements("String")) {
                    _Strings[(string)element.Attribute("Name")] = element;
                }
            }
            Culture = "en";
        }

        public event LanguageChangedDelegate LanguageChanged;

        /// <summary>Two-letter language of the texts given out.</summary>
        public string Culture { get; private set; }

        public void SetCulture(CultureInfo culture)
        {
            Culture = culture.TwoLetterISOLanguageName;
            LanguageChanged?.Invoke(culture.Name);
        }

        public string GetString(string key)
        {
            XElement element;
            if (string.IsNullOrEmpty(key) || !_Strings.TryGetValue(key, out element)) return key ?? string.Empty;
            return (string)element.Attribute(Culture) ?? (string)element.Attributes().Skip(1).FirstOrDefault() ?? key;
        }
    }
}
