// Stand-in for the maker's framework: uDPI.Common (enumerations and the device package's definition classes).
// The definitions are filled from Package/ by uDPI.Configuration.ConfigurationLoader.
using System.Linq;
using uDPI.Configuration;

namespace uDPI.Common
{
    public enum OperationMode { Online = 0, Offline = 1, Interaction = 2 }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }
    public enum MessageButtons { Ok = 0, OK = 0, OkCancel = 1, YesNo = 4, YesNoCancel = 3 }
    public enum MessageType { Information, Warning, Error, Question }
    public enum Priorities { Low, Normal, NORMAL = Normal, High }
    public enum IOStatus { IO_QUALITY_GOOD_DATA, IO_QUALITY_GOOD_HOT, IO_QUALITY_GOOD_DYNAMIC_DATA, IO_QUALITY_GOOD_INSECURE, IO_QUALITY_UNCERTAIN, IO_QUALITY_BAD }

    public class VariableDefinition : ConfigurationElement
    {
        public string Description { get; set; }
        public string DataType { get; set; }
        public string DisplayFormat { get; set; }
        public string DynamicPrecision { get; set; }
        public string Formatter { get; set; }
        public string Enum { get; set; }
        public string IncludeIf { get; set; }
        public string Unit { get; set; }
        public string SpecialUnit { get; set; }
        public string LowerLimit { get; set; }
        public string UpperLimit { get; set; }
        public string Value { get; set; }
        public string Source { get; set; } = "Device";
        public string StorageType { get; set; }
        public bool IsSort { get; set; }
        /// <summary>Class of the data item that binds the variable (IClientDevice.CreateBindableDataItem).</summary>
        public string Class { get; set; } = "DataItem";
    }

    public class EnumVariableDefinition : VariableDefinition { }
    public class ConditionalEnumVariableDefinition : VariableDefinition { }
    public class FixedUnitVariableDefinition : VariableDefinition { }
    public class SpecialUnitVariableDefinition : VariableDefinition { }
    public class PVUnitVariableDefinition : VariableDefinition { }

    public class GroupDefinition : ConfigurationElement { }
    public class GroupItemDefinition : ConfigurationElement { }
    /// <summary>A rule that a variable's value keeps: at most MaxLength characters (none when MaxLength is negative).</summary>
    public class ValidatorDefinition : ConfigurationElement
    {
        public string ErrorDescription { get; set; }
        public int MaxLength { get; set; } = -1;
        public bool IsValid(object value) { return MaxLength < 0 || System.Convert.ToString(value).Length <= MaxLength; }
    }

    public class EnumerationDefinition : ConfigurationElement
    {
        public string RememberableItem { get; set; }
        public EnumItemDefinition GetItemMatchingName(string name) { return Children.OfType<EnumItemDefinition>().FirstOrDefault(i => i.Name == name); }
        public EnumItemDefinition GetItemMatchingValue(string value) { return Children.OfType<EnumItemDefinition>().FirstOrDefault(i => i.Value == value); }
    }

    public class ConditionalEnumerationDefinition : EnumerationDefinition { }
    public class EnumGroupDefinition : ConfigurationElement { }

    public class EnumItemDefinition : ConfigurationElement
    {
        public string Value { get; set; }
        public string IncludeIf { get; set; }
        public string PrefixLabel { get; set; }
        public string Delimiter { get; set; }
        public string SpecialEnumName { get; set; }
    }

    public class PrintDefinition : ConfigurationElement
    {
        public ReadOnlyObservableConfigurationElementCollection GetChildren() { return Children; }
    }

    public class PrintGroupDefinition : ConfigurationElement { }
    public class PrintItemDefinition : ConfigurationElement { }
}
