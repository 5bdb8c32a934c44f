// Stand-in for the maker's framework: uDPI.UI and uDPI.UI.Mediators (widgets, their controls and mediators).
using System;
using uDPI.Common;
using uDPI.DataTypes;
using uDPI.Delegates;
using uDPI.Log;

namespace uDPI.UI
{
    public interface IControl : IDisposable
    {
        bool Visible { get; set; }
    }

    public interface IWidget
    {
        OperationMode Mode { get; }
    }

    public interface IWidgetController
    {
        IWidget Widget { get; }
        void Activate();
        IControl GetControl(string name);
        void ReadAsync(OperationContext context, DpiList<ReadSpecifier> items, DeviceReadCallback callback);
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

        public WidgetMediatorBase(string name, IWidgetController widgetController, ILogger logger)
        {
            Name = name;
            _WidgetController = widgetController;
            _Log = logger;
        }

        public string Name { get; }
        public virtual void OnWidgetActivate() { }
        public virtual void OnPostReadAction(object source, ReadResultItemsEventArgs eventArgs) { }
    }
}
