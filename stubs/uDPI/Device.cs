// Stand-in for the maker's framework: uDPI.Device (device definitions, configuration look-ups, the server device).
using System;
using uDPI.Common;
using uDPI.Configuration;
using uDPI.Core;
using uDPI.DataTypes;
using uDPI.Delegates;
using uDPI.Localization;

namespace uDPI.Device
{
    public class PackageInfo : ConfigurationElement
    {
        public string Theme { get; set; }
    }

    public class DeviceDefinition : ConfigurationElement
    {
        public string Path { get; set; }
        public PackageInfo PacakgeInfo { get; set; }
    }

    /// <summary>Definition look-ups by name over a loaded package.</summary>
    public class FDADeviceConfiguration
    {
        private readonly DPIPackage _Package;
        public FDADeviceConfiguration(DPIPackage package) { _Package = package; }
        public VariableDefinition GetVariableDefinition(string name) { return _Package.Find<VariableDefinition>(name); }
        public EnumerationDefinition GetEnumeration(string name) { return _Package.Find<EnumerationDefinition>(name); }
        public PrintDefinition GetPrintDefinition(string name) { return _Package.Find<PrintDefinition>(name); }
    }

    public interface IFeatureManager
    {
        event FeaturesReadCompleteDelegate FeaturesReadComplete;
        void SubscribeAll(OperationMode mode);
    }

    public interface IFormatterManager
    {
        event FormattersReadCompleteDelegate FormattersReadComplete;
        void SubscribeAll(OperationMode mode);
    }

    public interface IServerDevice
    {
        FDADeviceConfiguration FDADeviceConfiguration { get; }
        IResourceProvider ResourceProvider { get; }
        DeviceDefinition DeviceDefinition { get; }
        IFeatureManager FeatureManager { get; }
        IFormatterManager FormatterManager { get; }
        bool IsFeatureSetMatch(string includeIf);
        string GetFormattedText(string formatter, string value, string format);
        IAsyncResult Read(OperationContext context, DpiList<ReadSpecifier> items, DeviceReadCallback callback, AsyncCallback asyncCallback, object state);
    }
}
