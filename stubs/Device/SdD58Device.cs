// Stand-in for the SD-D58 HART field device itself: it answers reads and writes from the values it
// holds, loaded from its own data file (SD-D58.xml beside it). An unknown name has no value.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Stubs.Device
{
    public class SdD58Device
    {
        private readonly Dictionary<string, string> _Values = new Dictionary<string, string>();

        public SdD58Device() : this(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Device", "SD-D58.xml")) { }

        public SdD58Device(string dataFile)
        {
            foreach (var element in XDocument.Load(dataFile).Root.Elements("Value")) {
                _Values[(string)element.Attribute("Name")] = element.Value;
            }
        }

        public bool TryRead(string name, out string value)
        {
            lock (_Values) { return _Values.TryGetValue(name ?? string.Empty, out value); }
        }

        /// <summary>Writes a value the device holds; a name it does not hold is refused.</summary>
        public bool Write(string name, string value)
        {
            lock (_Values) {
                if (name == null || !_Values.ContainsKey(name)) return false;
                _Values[name] = value;
                return true;
            }
        }

        /// <summary>Sets or adds a value, as a change on the device itself.</summary>
        public void SetValue(string name, string value)
        {
            lock (_Values) { _Values[name] = value; }
        }
    }
}
