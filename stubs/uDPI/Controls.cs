// Stand-in for the maker's framework: uDPI.UI controls (picture, label, data item editor, popup and method launcher) and the method widget's mediator.
// They are plain classes, no WPF elements: a WPF host shows them through data templates for their types (the package's theme).
using System;
using System.ComponentModel;
using System.Windows.Input;
using uDPI.Common;
using uDPI.Core;
using uDPI.Data;
using uDPI.Data.Commands;
using uDPI.Device;
using uDPI.Log;
using uDPI.UI.Mediators;
using uDTM.Common.JobManager;

namespace uDPI.Common
{
    /// <summary>A picture; Source is its package file.</summary>
    public class ImageControlDefinition : ControlDefinition
    {
        public string Source { get; set; }
    }

    /// <summary>An editor of the device variable that Variable names.</summary>
    public class DataItemControlDefinition : ControlDefinition
    {
        public string Variable { get; set; }
    }

    /// <summary>A button that asks the frame for the popup (a widget set) or the method that it names.</summary>
    public class LauncherControlDefinition : ControlDefinition
    {
        public string Popup { get; set; }
        public string Method { get; set; }
    }
}

namespace uDPI.UI
{
    /// <summary>What every control keeps: its definition, device, controller, logger, and whether it is enabled and shown.</summary>
    public abstract class ControlBase : IControl
    {
        private bool _Enabled = true;
        private bool _Visible = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public ControlDefinition Definition { get; set; }
        public IClientDevice Device { get; set; }
        public IWidgetController Controller { get; set; }
        public ILogger Logger { get; set; }

        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; OnPropertyChanged("Enabled"); }
        }

        public bool Visible
        {
            get { return _Visible; }
            set { _Visible = value; OnPropertyChanged("Visible"); }
        }

        /// <summary>Takes the definition's Enabled and Visible.</summary>
        public virtual void Initialize()
        {
            Enabled = Definition.Enabled;
            Visible = Definition.Visible;
        }

        protected void OnPropertyChanged(string name) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); }

        public virtual void Dispose()
        {
            PropertyChanged = null;
            Device = null;
            Controller = null;
        }
    }

    /// <summary>A picture of the package; Path is its file on disk.</summary>
    public class ImageControl : ControlBase
    {
        public string Path { get; private set; }

        public override void Initialize()
        {
            base.Initialize();
            var package = Device.Package as DPIPackage;
            var source = (Definition as ImageControlDefinition)?.Source;
            if (package != null && !string.IsNullOrEmpty(source)) Path = System.IO.Path.Combine(package.Folder, source);
        }
    }

    /// <summary>Shows the text of its definition's label.</summary>
    public class LabelControl : ControlBase
    {
        public string Label { get { return Device?.ResourceProvider.GetString(Definition?.Label); } }
    }

    /// <summary>Shows and edits one device variable: it makes the variable's bindable data item, which its widget reads and writes.</summary>
    public class DataItemControl : ControlBase
    {
        public string Label { get; private set; }
        public IDataItem DataItem { get; private set; }

        public override void Initialize()
        {
            base.Initialize();
            var variable = (Definition as DataItemControlDefinition)?.Variable;
            Label = Device.ResourceProvider.GetString(Device.FDADeviceConfiguration.GetVariableDefinition(variable)?.Label ?? variable);
            DataItem = Device.CreateBindableDataItem(variable, Controller.Mode);
            if (DataItem != null) (Controller as WidgetController)?.AddItem(DataItem);
        }
    }

    /// <summary>A button (Command) that asks the frame to show a popup or run a method.</summary>
    public class LauncherControl : ControlBase, ICommand
    {
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public string Label { get { return Device?.ResourceProvider.GetString(Definition?.Label); } }
        public ICommand Command { get { return this; } }

        public bool CanExecute(object parameter) { return Enabled; }
        public void Execute(object parameter) { Launch(); }

        public void Launch()
        {
            var definition = (LauncherControlDefinition)Definition;
            if (!string.IsNullOrEmpty(definition.Method)) Device.FrameUi.LaunchMethod(definition.Method);
            else Device.FrameUi.LaunchPopup(definition.Popup);
        }
    }
}

namespace uDPI.UI.Mediators
{
    /// <summary>The mediator of a method widget: its public methods are what a method definition's AbortMethod can name.</summary>
    public class MethodWidgetMediator : WidgetMediatorBase
    {
        public MethodWidgetMediator(string name, IWidgetController widgetController, ILogger logger) : base(name, widgetController, logger) { }

        /// <summary>Drops the values entered in the method and not yet written; done when it returns.</summary>
        public IAsyncResult DiscardChanges()
        {
            var operation = new AsyncOperation<bool>(null, null);
            DataItemCommands.DiscardHotItems(_WidgetController.BindableItemCollection);
            operation.Complete(true);
            return operation;
        }
    }
}
