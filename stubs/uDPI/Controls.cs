// Stand-in for the maker's framework: uDPI.UI picture control and the method widget's mediator.
// The picture is a plain class, no WPF element: a WPF host shows it through a data template for its type (the package's theme).
// The controls that the product's layouts place in WPF panels are WPF elements (PanelControls.cs).
using System;
using System.ComponentModel;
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
    /// <summary>What a plain control keeps: its definition, device, controller, logger, and whether it is enabled and shown.</summary>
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
