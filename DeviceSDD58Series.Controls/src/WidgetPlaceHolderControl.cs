using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using uDPI.Common;
using uDPI.Device;
using uDPI.UI;

namespace DeviceSDD58Series.Controls
{
    /// <summary>
    /// Shows one widget created by name through the device's control factory (for example the
    /// header widget) and activates it. The widgets it launched are disposed when removed.
    /// </summary>
    public class WidgetPlaceHolderControl : ContentControl, IWidgetLauncher
    {
        private readonly Dictionary<string, IWidget> _Widgets = new Dictionary<string, IWidget>();

        public WidgetPlaceHolderControl()
        {
            WidgetTemplate.AddTo(Resources);
        }

        public IClientDevice Device { get; set; }

        /// <summary>
        /// Creates and shows the widget with the given name, replacing one launched before under
        /// that name. Only the exact text "Online" runs it online.
        /// </summary>
        public void Launch(string widgetName, string mode)
        {
            if (Device == null || Device.UIConfiguration == null || Device.ControlFactory == null)
                return;
            Remove(widgetName);
            OperationMode operationMode = mode == "Online" ? OperationMode.Online : OperationMode.Offline;
            IWidget widget = Device.ControlFactory.CreateWidget(Device, Device.UIConfiguration.GetWidgetDefinition(widgetName), operationMode);
            if (widget == null)
                return;
            _Widgets[widgetName] = widget;
            Content = widget;
            if (widget.Controller != null)
                widget.Controller.Activate();
        }

        public void Remove(string widgetName)
        {
            IWidget widget;
            if (widgetName == null || !_Widgets.TryGetValue(widgetName, out widget))
                return;
            _Widgets.Remove(widgetName);
            if (Content == widget)
                Content = null;
            IDisposable disposable = widget as IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }

        public void RemoveAll()
        {
            foreach (string widgetName in _Widgets.Keys.ToList())
            {
                Remove(widgetName);
            }
        }

        public void Dispose()
        {
            RemoveAll();
        }
    }
}
