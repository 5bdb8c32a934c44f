// Stand-in for the maker's framework: uDPI.Configuration (configuration elements and the package loader).
// A package XML element becomes the configuration class of the same name; its attributes set the
// properties of that name, a child element named like a property sets that property, and every other
// child element becomes one of the element's Children. TypeOf is the element name without "Definition".
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace uDPI.Configuration
{
    public interface IConfigurationElement
    {
        string Name { get; }
        ReadOnlyObservableConfigurationElementCollection Children { get; }
    }

    public class ReadOnlyObservableConfigurationElementCollection : ReadOnlyObservableCollection<IConfigurationElement>
    {
        public ReadOnlyObservableConfigurationElementCollection(ObservableCollection<IConfigurationElement> list) : base(list) { }
    }

    public class ConfigurationElement : IConfigurationElement
    {
        private readonly ObservableCollection<IConfigurationElement> _Children = new ObservableCollection<IConfigurationElement>();

        public ConfigurationElement() { Children = new ReadOnlyObservableConfigurationElementCollection(_Children); }

        public string Name { get; set; }
        public string Label { get; set; }
        public string TypeOf { get; set; }
        public ReadOnlyObservableConfigurationElementCollection Children { get; }

        public void AddChild(IConfigurationElement element) { _Children.Add(element); }
        public bool ContainsElement(string name) { return GetElement(name) != null; }
        public IConfigurationElement GetElement(string name) { return Children.FirstOrDefault(c => c.Name == name); }
    }

    public static class ConfigurationLoader
    {
        private static readonly ConcurrentDictionary<string, Type> _Types = new ConcurrentDictionary<string, Type>();

        public static ConfigurationElement Load(XElement xml, Type type = null)
        {
            var name = xml.Name.LocalName;
            type = type ?? FindType(name) ?? typeof(ConfigurationElement);
            var element = (ConfigurationElement)Activator.CreateInstance(type);
            element.TypeOf = name.EndsWith("Definition") ? name.Substring(0, name.Length - "Definition".Length) : name;
            foreach (var attribute in xml.Attributes()) {
                var property = type.GetProperty(attribute.Name.LocalName);
                if (property == null || !property.CanWrite) continue;
                var propertyType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                property.SetValue(element, propertyType.IsEnum ? Enum.Parse(propertyType, attribute.Value)
                    : Convert.ChangeType(attribute.Value, propertyType, CultureInfo.InvariantCulture));
            }
            foreach (var child in xml.Elements()) {
                var property = type.GetProperty(child.Name.LocalName);
                if (property != null && property.CanWrite && typeof(ConfigurationElement).IsAssignableFrom(property.PropertyType)) {
                    property.SetValue(element, Load(child, FindType(child.Name.LocalName) ?? property.PropertyType));
                }
                else {
                    element.AddChild(Load(child));
                }
            }
            return element;
        }

        private static Type FindType(string name)
        {
            Type found;
            if (_Types.TryGetValue(name, out found)) return found;
            found = FindLoadedType(name, typeof(ConfigurationElement));
            if (found != null) _Types[name] = found;
            return found;
        }

        /// <summary>The class of a loaded assembly with the given simple or full name that is a baseType; one that can't load here (a WPF element under Mono) is not found.</summary>
        public static Type FindLoadedType(string name, Type baseType)
        {
            // One scan at a time: Mono's type loading is not safe from several threads at once.
            lock (_Types) {
                return AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types; } })
                    .Where(t => t != null && (t.Name == name || t.FullName == name))
                    .FirstOrDefault(t => { try { return !t.IsAbstract && baseType.IsAssignableFrom(t); } catch (TypeLoadException) { return false; } });
            }
        }
    }
}
