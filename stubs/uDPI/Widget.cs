// Stand-in for the maker's framework: uDPI.UI widgets (the plain widget and the widget controller: controls by name, data item reads and writes, the mediator).
using System;
using System.Collections.Generic;
using System.Linq;
using uDPI.Common;
using uDPI.Data;
using uDPI.Data.Commands;
using uDPI.DataTypes;
using uDPI.Delegates;
using uDPI.Device;
using uDPI.Log;
using uDPI.UI.Mediators;

namespace uDPI.UI
{
    /// <summary>
    /// A widget: its controls are built from the control definitions among its definition's
    /// children, in order. It is no WPF element: a host shows its Controls (for example through a
    /// data template for this type).
    /// </summary>
    public class Widget : IWidget, IDisposable
    {
        private readonly List<IControl> _Controls = new List<IControl>();

        public Widget(IWidgetController controller)
        {
            Controller = controller;
            foreach (var definition in controller.Definition.Children.OfType<ControlDefinition>()) {
                var control = controller.Device.ControlFactory.CreateControl(controller, definition);
                if (control != null) _Controls.Add(control);
            }
        }

        public IWidgetController Controller { get; private set; }
        public IReadOnlyList<IControl> Controls { get { return _Controls; } }
        public string WidgetName { get { return Controller?.Definition.Name; } }
        public OperationMode Mode { get { return Controller.Mode; } }
        public UIWidgetCollection Widgets { get; } = new UIWidgetCollection();
        public bool IsDirty { get { return Controller != null && Controller.BindableItemCollection.Any(i => i.IsHot); } }

        public void ClearHotItems() { DataItemCommands.DiscardHotItems(Controller.BindableItemCollection); }

        public void SetEnableState(bool enabled)
        {
            foreach (var control in _Controls) control.Enabled = enabled;
        }

        public override string ToString() { return WidgetName; }

        public void Dispose()
        {
            foreach (var control in _Controls) control.Dispose();
            _Controls.Clear();
            (Controller as IDisposable)?.Dispose();
            Controller = null;
        }
    }

    /// <summary>
    /// The logic behind a widget, made by ControlFactory.CreateWidget: controls by name, the data
    /// items that its controls bind, reads and writes through the device, and the mediators (they
    /// join it when they are made), told when the widget is activated and after the widget's own
    /// items are read.
    /// </summary>
    public class WidgetController : IWidgetController, IDisposable
    {
        private readonly Dictionary<string, IControl> _Controls = new Dictionary<string, IControl>();
        private readonly DataItemCollection _Items = new DataItemCollection();
        private readonly List<IWidgetMediator> _Mediators = new List<IWidgetMediator>();
        private readonly ILogger _Log;

        public WidgetController(IClientDevice device, WidgetDefinition definition, OperationMode mode, ILogger logger)
        {
            Device = device;
            Definition = definition;
            Mode = mode;
            _Log = logger;
        }

        public IWidget Widget { get; internal set; }
        public IClientDevice Device { get; private set; }
        public WidgetDefinition Definition { get; }
        public OperationMode Mode { get; }
        public IWidgetMediator Mediator { get { return _Mediators.FirstOrDefault(); } }
        public IEnumerable<IDataItem> BindableItemCollection { get { return _Items; } }

        internal void AddControl(string name, IControl control)
        {
            if (!string.IsNullOrEmpty(name)) _Controls[name] = control;
        }

        internal void AddItem(IDataItem item) { _Items.Add(item); }

        internal void AddMediator(IWidgetMediator mediator) { _Mediators.Add(mediator); }

        public IControl GetControl(string name)
        {
            IControl control;
            return name != null && _Controls.TryGetValue(name, out control) ? control : null;
        }

        /// <summary>Tells the mediators that the widget is shown, then reads the widget's items.</summary>
        public void Activate()
        {
            foreach (var mediator in _Mediators.ToList()) mediator.OnWidgetActivate();
            RefreshWidgetItems();
        }

        public void ReadAsync(OperationContext context, DpiList<ReadSpecifier> items, DeviceReadCallback callback)
        {
            Device.Read(context, items, callback, null, null);
        }

        /// <summary>Reads the widget's items, hands them their values, then raises the mediators' post-read action.</summary>
        public void RefreshWidgetItems()
        {
            var context = new OperationContext { OperationMode = Mode };
            Device.Read(context, DataItemCommands.GetItemsToRead(_Items), results => {
                if (results == null) return;
                DataItemCommands.SetDeviceValues(_Items, results);
                foreach (var mediator in _Mediators.ToList()) mediator.OnPostReadAction(this, new ReadResultItemsEventArgs(results));
            }, null, null);
        }

        public IEnumerable<WriteSpecifier> GetHotItems() { return DataItemCommands.GetHotItems(_Items); }

        public void WriteHotItemsAsync(Priorities priority, DeviceWriteCallback callback)
        {
            var context = new OperationContext { OperationMode = Mode, Priority = priority };
            Device.Write(context, DataItemCommands.GetHotItems(_Items), callback, null, null);
        }

        public void ClearHotItems(DpiList<WriteResult> writeResults)
        {
            if (writeResults != null) DataItemCommands.ClearHotItems(_Items, writeResults);
        }

        /// <summary>Tells the user which items were not written; true when there were any.</summary>
        public bool HandleErrorWarningMessages(DpiList<WriteResult> writeResults)
        {
            var failed = writeResults == null ? new List<string>() : writeResults.Where(r => r.IsStatusBad()).Select(r => r.Name).ToList();
            if (failed.Count == 0) return false;
            _Log?.Error("WidgetController::HandleErrorWarningMessages: not written: " + string.Join(", ", failed));
            var strings = Device.ResourceProvider;
            Device.ShowMessageBox(strings.GetString("res_Error") + "\n" + string.Join("\n", failed.Select(strings.GetString)),
                strings.GetString("res_ApplicationTitle"), MessageButtons.OK, MessageType.Error, MessageBoxResult.OK);
            return true;
        }

        public void Dispose()
        {
            Device?.WidgetCollection.Remove(this);
            _Mediators.Clear();
            _Items.Dispose();
            _Controls.Clear();
            Device = null;
        }
    }
}
