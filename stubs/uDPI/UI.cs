// Stand-in for the maker's framework: uDPI.UI and uDPI.UI.Mediators (widgets, their controls and mediators).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using uDPI.Common;
using uDPI.Data;
using uDPI.DataTypes;
using uDPI.Delegates;
using uDPI.Device;
using uDPI.Log;
using uDPI.UI.Mediators;

namespace uDPI.UI
{
    public delegate void AbortMethodCallback(bool aborted);

    /// <summary>
    /// A control of a widget, built by the ControlFactory: it sets Definition, Device, Controller
    /// and Logger, then calls Initialize.
    /// </summary>
    public interface IControl : INotifyPropertyChanged, IDisposable
    {
        ControlDefinition Definition { get; set; }
        IClientDevice Device { get; set; }
        IWidgetController Controller { get; set; }
        ILogger Logger { get; set; }
        bool Enabled { get; set; }
        bool Visible { get; set; }
        void Initialize();
    }

    public interface IWidget
    {
        string WidgetName { get; }
        OperationMode Mode { get; }
        IWidgetController Controller { get; }
        UIWidgetCollection Widgets { get; }
        bool IsDirty { get; }
        void ClearHotItems();
        void SetEnableState(bool enabled);
    }

    /// <summary>Widgets in shown order.</summary>
    public class UIWidgetCollection : List<IWidget> { }

    /// <summary>The running logic behind one page of a method.</summary>
    public interface IMethodPage : IDisposable { }

    /// <summary>The logic behind one widget: its device, definition, controls, data items and mediator.</summary>
    public interface IWidgetController
    {
        IWidget Widget { get; }
        IClientDevice Device { get; }
        WidgetDefinition Definition { get; }
        OperationMode Mode { get; }
        /// <summary>The widget's first mediator.</summary>
        IWidgetMediator Mediator { get; }
        IEnumerable<IDataItem> BindableItemCollection { get; }
        void Activate();
        IControl GetControl(string name);
        void ReadAsync(OperationContext context, DpiList<ReadSpecifier> items, DeviceReadCallback callback);
        void RefreshWidgetItems();
        IEnumerable<WriteSpecifier> GetHotItems();
        void WriteHotItemsAsync(Priorities priority, DeviceWriteCallback callback);
        void ClearHotItems(DpiList<WriteResult> writeResults);
        bool HandleErrorWarningMessages(DpiList<WriteResult> writeResults);
    }
}

namespace uDPI.UI.Mediators
{
    public interface IWidgetMediator
    {
        void OnWidgetActivate();
        void OnPostReadAction(object source, ReadResultItemsEventArgs eventArgs);
    }

    public class WidgetMediatorBase : IWidgetMediator
    {
        protected ILogger _Log;
        protected IWidgetController _WidgetController;

        /// <summary>Joins the mediator to its widget's controller, so that a derived constructor may already activate the widget.</summary>
        public WidgetMediatorBase(string name, IWidgetController widgetController, ILogger logger)
        {
            Name = name;
            _WidgetController = widgetController;
            _Log = logger;
            (widgetController as WidgetController)?.AddMediator(this);
        }

        public string Name { get; }
        public virtual void OnWidgetActivate() { }
        public virtual void OnPostReadAction(object source, ReadResultItemsEventArgs eventArgs) { }
    }
}
