// Stand-in for the maker's framework: uDPI.Core (the device package on disk).
// A package is a folder: every *.xml in it but Strings*.xml holds definitions under its root element.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using uDPI.Configuration;

namespace uDPI.Core
{
    public interface IDPIPackage
    {
        Stream GetFileStream(string fileName);
    }

    public class DPIPackage : IDPIPackage
    {
        public DPIPackage(string folder)
        {
            Folder = folder;
            Definitions = Directory.GetFiles(folder, "*.xml").Where(f => !Path.GetFileName(f).StartsWith("Strings"))
                .SelectMany(f => XDocument.Load(f).Root.Elements()).Select(x => ConfigurationLoader.Load(x)).ToList();
        }

        public string Folder { get; }
        public List<ConfigurationElement> Definitions { get; }

        public T Find<T>(string name) where T : ConfigurationElement
        {
            return Definitions.OfType<T>().FirstOrDefault(d => d.Name == name);
        }

        public Stream GetFileStream(string fileName)
        {
            var path = Path.Combine(Folder, fileName ?? string.Empty);
            return File.Exists(path) ? File.OpenRead(path) : null;
        }
    }
}
