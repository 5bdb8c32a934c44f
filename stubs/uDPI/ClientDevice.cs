// Stand-in for the maker's framework: uDPI.Device client device (the device as the UI sees it: package, strings, UI definitions, reads and writes through the frame UI).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using uDPI.Common;
using uDPI.Core;
using uDPI.Data;
using uDPI.DataTypes;
using uDPI.DataTypes.DataValues;
using uDPI.Delegates;
using uDPI.Interfaces;
using uDPI.Localization;
using uDPI.Log;
using uDPI.UI;
using uDPI.Util;
using uDTM.Common.JobManager;

namespace uDPI.Device
{
    public interface IDeviceBase
    {
        IResourceProvider ResourceProvider { get; }
        IDPIPackage Package { get; }
        DeviceDefinition DeviceDefinition { get; }
    }

    public interface IClientDevice : IDeviceBase
    {
        IFrameUi FrameUi { get; }
        FDADeviceConfiguration FDADeviceConfiguration { get; }
        UIConfiguration UIConfiguration { get; }
        ControlFactory ControlFactory { get; }
        /// <summary>The controllers of the widgets created for this device.</summary>
        List<IWidgetController> WidgetCollection { get; }
        bool IsObserver { get; }
        bool IsFeatureSetMatch(string includeIf);
        string GetFormattedText(string formatter, object value, string format);
        IAsyncResult Read(OperationContext context, DpiList<ReadSpecifier> items, DeviceReadCallback callback, AsyncCallback asyncCallback, object state);
        IAsyncResult Write(OperationContext context, DpiList<WriteSpecifier> items, DeviceWriteCallback callback, AsyncCallback asyncCallback, object state);
        MessageBoxResult ShowMessageBox(string text, string caption, MessageButtons buttons, MessageType messageType, MessageBoxResult defaultResult);
        void RefreshWidgets();
        IDataItem CreateBindableDataItem(string variableName, OperationMode mode);
    }

    /// <summary>
    /// The device on the UI side: the package (its folder and the device definition's name), and
    /// the frame UI that every read, write and message goes through. Reads and writes run at
    /// once on the calling thread; the callback gets the frame's results (a read value typed by its
    /// variable's DataType), later through the caller's SynchronizationContext where it has one (the
    /// WPF dispatcher), else at once. A data item it makes is checked against its variable's
    /// validators whenever its value changes.
    /// </summary>
    public class ClientDevice : IClientDevice
    {
        private readonly DPIPackage _Package;
        private readonly ILogger _Log;

        public ClientDevice(string packageFolder, string deviceName, IFrameUi frameUi, ILogger logger)
        {
            _Package = new DPIPackage(packageFolder);
            _Log = logger;
            FrameUi = frameUi;
            ResourceProvider = new ResourceProvider(packageFolder);
            DeviceDefinition = _Package.Find<DeviceDefinition>(deviceName);
            FDADeviceConfiguration = new FDADeviceConfiguration(_Package);
            UIConfiguration = new UIConfiguration(_Package);
            ControlFactory = new ControlFactory(this, logger);
        }

        public IResourceProvider ResourceProvider { get; }
        public IDPIPackage Package { get { return _Package; } }
        public DeviceDefinition DeviceDefinition { get; }
        public IFrameUi FrameUi { get; }
        public FDADeviceConfiguration FDADeviceConfiguration { get; }
        public UIConfiguration UIConfiguration { get; }
        public ControlFactory ControlFactory { get; }
        public List<IWidgetController> WidgetCollection { get; } = new List<IWidgetController>();
        public bool IsObserver { get { return FrameUi.IsObserver(); } }

        /// <summary>Evaluates an include-if against the values the frame reads.</summary>
        public bool IsFeatureSetMatch(string includeIf)
        {
            return DPIUtility.IsFeatureSetMatch(includeIf, name => {
                DpiList<ReadResult> results;
                FrameUi.Read(new OperationContext(), new DpiList<ReadSpecifier> { new ReadSpecifier(name) }, out results);
                var result = results?.Find(r => r.Name == name);
                return result == null || result.IsStatusBad() ? null : result.GetValue();
            });
        }

        /// <summary>Formats a value with the given format; the formatter's name is not needed for that.</summary>
        public string GetFormattedText(string formatter, object value, string format)
        {
            return DPIUtility.Format(value, format);
        }

        public IAsyncResult Read(OperationContext context, DpiList<ReadSpecifier> items, DeviceReadCallback callback, AsyncCallback asyncCallback, object state)
        {
            DpiList<ReadResult> results;
            FrameUi.Read(context, items, out results);
            foreach (var result in results ?? new DpiList<ReadResult>()) {
                var definition = FDADeviceConfiguration.GetVariableDefinition(result.Name);
                if (definition != null) result.Value = DataValue.GetDataValue(DPIUtility.GetDataType(definition.DataType), result.Value).Value;
            }
            CallBack(() => callback?.Invoke(results));
            return Completed(results, asyncCallback, state);
        }

        public IAsyncResult Write(OperationContext context, DpiList<WriteSpecifier> items, DeviceWriteCallback callback, AsyncCallback asyncCallback, object state)
        {
            DpiList<WriteResult> results;
            FrameUi.Write(context, items, out results);
            CallBack(() => callback?.Invoke(results));
            return Completed(results, asyncCallback, state);
        }

        private static void CallBack(Action callback)
        {
            var context = SynchronizationContext.Current;
            if (context == null) callback();
            else context.Post(_ => callback(), null);
        }

        private static IAsyncResult Completed(object result, AsyncCallback asyncCallback, object state)
        {
            var operation = new AsyncOperation<object>(asyncCallback, state);
            operation.Complete(result);
            return operation;
        }

        public MessageBoxResult ShowMessageBox(string text, string caption, MessageButtons buttons, MessageType messageType, MessageBoxResult defaultResult)
        {
            return FrameUi.ShowMessageBox(text, caption, buttons, messageType, defaultResult);
        }

        public void RefreshWidgets()
        {
            foreach (var controller in WidgetCollection.ToArray()) controller.RefreshWidgetItems();
        }

        public IDataItem CreateBindableDataItem(string variableName, OperationMode mode)
        {
            var definition = FDADeviceConfiguration.GetVariableDefinition(variableName);
            if (definition == null) {
                _Log?.Error("ClientDevice::CreateBindableDataItem: no variable " + variableName);
                return null;
            }
            var item = ControlFactory.CreateDataItem(definition, mode);
            var notifier = item as INotifyPropertyChanged;
            if (notifier != null) notifier.PropertyChanged += (sender, e) => {
                if (e.PropertyName != "Value") return;
                var invalid = definition.Children.OfType<ValidatorDefinition>().Any(v => !v.IsValid(item.Value));
                if (item.IsInvalidData != invalid) item.IsInvalidData = invalid;
            };
            return item;
        }
    }
}
