// Stand-in for the maker's framework: uDPI.Core (the device package on disk, the base of view models and data items).
// A package is a folder: every *.xml in it but Strings*.xml holds definitions under its root element.
// A root element's Assemblies attribute names the assemblies (';'-separated) that hold the classes its
// definitions name; they are loaded before the definitions are read.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using uDPI.Configuration;
using uDPI.Log;

namespace uDPI.Core
{
    public interface IDPIPackage
    {
        Stream GetFileStream(string fileName);
    }

    public class DPIPackage : IDPIPackage
    {
        private static readonly object _LoadLock = new object();

        public DPIPackage(string folder)
        {
            Folder = folder;
            // One package load at a time: Mono's assembly and type loading is not safe from several threads at once.
            lock (_LoadLock) {
                Definitions = Directory.GetFiles(folder, "*.xml").Where(f => !Path.GetFileName(f).StartsWith("Strings"))
                    .Select(f => XDocument.Load(f).Root).SelectMany(LoadAssemblies).Select(x => ConfigurationLoader.Load(x)).ToList();
            }
        }

        /// <summary>Loads the assemblies a file's root names (an absent one is skipped) and gives its definitions.</summary>
        private static IEnumerable<XElement> LoadAssemblies(XElement root)
        {
            foreach (var name in ((string)root.Attribute("Assemblies") ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) {
                try { Assembly.Load(name.Trim()); }
                catch (FileNotFoundException) { }
            }
            return root.Elements();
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

    /// <summary>Holds an object of the frame's container; nothing is asked of it.</summary>
    public interface IDPIContainer { }

    /// <summary>Base of view models and data items: a logger, property change notification and Dispose.</summary>
    public class DPIBase : INotifyPropertyChanged, IDisposable
    {
        protected ILogger _Log;

        public DPIBase(ILogger logger) { _Log = logger; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }
}
