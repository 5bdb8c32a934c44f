// Stand-in for the maker's framework: uDPI.Device server device (the business object's device over the package), with its feature and formatter managers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Stubs.Device;
using uDPI.Common;
using uDPI.Configuration;
using uDPI.Core;
using uDPI.DataTypes;
using uDPI.Delegates;
using uDPI.Localization;
using uDPI.Util;
using uDTM.Common.JobManager;

namespace uDPI.Device
{
    /// <summary>
    /// The device as the business object sees it: the package's definitions and strings for one device
    /// definition. Online reads ask the device; offline reads answer from the package's variable values
    /// (the DTM's offline data). A name with no value reads with a bad status.
    /// </summary>
    public class ServerDevice : IServerDevice
    {
        private readonly SdD58Device _Device;
        private readonly FeatureManager _FeatureManager;
        private readonly FormatterManager _FormatterManager = new FormatterManager();

        public ServerDevice(DPIPackage package, string deviceDefinitionName, SdD58Device device)
        {
            _Device = device;
            FDADeviceConfiguration = new FDADeviceConfiguration(package);
            ResourceProvider = new ResourceProvider(package.Folder);
            DeviceDefinition = package.Find<DeviceDefinition>(deviceDefinitionName);
            _FeatureManager = new FeatureManager(this, package);
        }

        public FDADeviceConfiguration FDADeviceConfiguration { get; }
        public IResourceProvider ResourceProvider { get; }
        public DeviceDefinition DeviceDefinition { get; }
        public IFeatureManager FeatureManager { get { return _FeatureManager; } }
        public IFormatterManager FormatterManager { get { return _FormatterManager; } }

        public bool IsFeatureSetMatch(string includeIf) { return _FeatureManager.IsMatch(includeIf); }

        public string GetFormattedText(string formatter, string value, string format) { return _FormatterManager.Format(formatter, value, format); }

        /// <summary>Reads the items, calls back with their results and returns the completed operation.</summary>
        public IAsyncResult Read(OperationContext context, DpiList<ReadSpecifier> items, DeviceReadCallback callback, AsyncCallback asyncCallback, object state)
        {
            var results = new DpiList<ReadResult>(items.Select(i => ReadItem(context.OperationMode, i.Name)));
            var operation = new AsyncOperation<DpiList<ReadResult>>(asyncCallback, state);
            callback?.Invoke(results);
            operation.Complete(results);
            return operation;
        }

        /// <summary>
        /// Writes the items: online to the device, offline into the package's variable values. A name
        /// that neither holds is refused with a bad status.
        /// </summary>
        public DpiList<WriteResult> Write(OperationContext context, DpiList<WriteSpecifier> items)
        {
            return new DpiList<WriteResult>(items.Select(i => new WriteResult(i.Name, WriteItem(context.OperationMode, i.Name, i.Value?.ToString())
                ? IOStatus.IO_QUALITY_GOOD_DATA : IOStatus.IO_QUALITY_BAD)));
        }

        private bool WriteItem(OperationMode mode, string name, string value)
        {
            if (mode != OperationMode.Offline) return _Device.Write(name, value);
            var definition = FDADeviceConfiguration.GetVariableDefinition(name);
            if (definition == null) return false;
            definition.Value = value;
            return true;
        }

        private ReadResult ReadItem(OperationMode mode, string name)
        {
            string value = null;
            if (mode == OperationMode.Offline) value = FDADeviceConfiguration.GetVariableDefinition(name)?.Value;
            else if (!_Device.TryRead(name, out value)) value = null;
            return new ReadResult(name, value, value == null ? IOStatus.IO_QUALITY_BAD : IOStatus.IO_QUALITY_GOOD_DATA);
        }
    }

    /// <summary>
    /// Include-ifs ("Name==Value", "Name!=Value", joined by &amp;&amp; and ||): SubscribeAll reads every
    /// name that the package's include-ifs test, in the given mode, and include-ifs are evaluated
    /// against the values read.
    /// </summary>
    public class FeatureManager : IFeatureManager
    {
        private readonly IServerDevice _Device;
        private readonly DPIPackage _Package;
        private readonly Dictionary<string, string> _Values = new Dictionary<string, string>();

        public FeatureManager(IServerDevice device, DPIPackage package) { _Device = device; _Package = package; }

        public event FeaturesReadCompleteDelegate FeaturesReadComplete;

        public void SubscribeAll(OperationMode mode)
        {
            var names = IncludeIfs(_Package.Definitions).SelectMany(Names).Distinct().Select(n => new ReadSpecifier(n));
            _Device.Read(new OperationContext { OperationMode = mode }, new DpiList<ReadSpecifier>(names), results => {
                lock (_Values) { foreach (var result in results) _Values[result.Name] = result.GetValue()?.ToString(); }
            }, null, null).AsyncWaitHandle.WaitOne();
            FeaturesReadComplete?.Invoke();
        }

        public bool IsMatch(string includeIf)
        {
            lock (_Values) {
                return DPIUtility.IsFeatureSetMatch(includeIf, name => { string value; return _Values.TryGetValue(name, out value) ? value : null; });
            }
        }

        /// <summary>The names that an include-if tests.</summary>
        private static IEnumerable<string> Names(string includeIf)
        {
            return Regex.Split(includeIf, @"&&|\|\|").Select(term => Regex.Split(term, "==|!=")[0].Trim());
        }

        private static IEnumerable<string> IncludeIfs(IEnumerable<IConfigurationElement> elements)
        {
            foreach (var element in elements) {
                var includeIf = (element as VariableDefinition)?.IncludeIf ?? (element as EnumItemDefinition)?.IncludeIf;
                if (!string.IsNullOrEmpty(includeIf)) yield return includeIf;
                foreach (var nested in IncludeIfs(element.Children)) yield return nested;
            }
        }
    }

    /// <summary>
    /// Display formatters: "Number" formats a number with the given .NET format (invariant culture);
    /// any other formatter, or a value that is not a number, gives the value as read.
    /// </summary>
    public class FormatterManager : IFormatterManager
    {
        public event FormattersReadCompleteDelegate FormattersReadComplete;

        /// <summary>The formatters need no device values, so they are ready at once.</summary>
        public void SubscribeAll(OperationMode mode) { FormattersReadComplete?.Invoke(); }

        public string Format(string formatter, string value, string format)
        {
            double number;
            if (formatter == "Number" && !string.IsNullOrEmpty(format) && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) {
                return number.ToString(format, CultureInfo.InvariantCulture);
            }
            return value;
        }
    }
}
