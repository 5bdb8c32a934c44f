using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using uDPI.Common;
using uDPI.Configuration;
using uDPI.Data;
using uDPI.Device;
using uDPI.Log;
using uDPI.UI;

namespace DeviceSDD58Series.Controls
{
    /// <summary>
    /// Represents the method that handles a change of the hot (unwritten) state of a widget.
    /// </summary>
    public delegate void WidgetHotStateChangedDelegate();

    /// <summary>
    /// Shows the widgets of a widget set (a menu entry's or a popup's) as tabs, one tab per widget,
    /// each created through the device's control factory. The tab of a widget with unwritten
    /// changes has a bold header until it is written or its changes are dropped.
    /// </summary>
    public class TabControlWidget : TabControl, IWidget, IDisposable
    {
        private readonly UIWidgetCollection _Widgets = new UIWidgetCollection();
        private readonly List<INotifyPropertyChanged> _WatchedItems = new List<INotifyPropertyChanged>();
        private SelectionChangedDelegate _SelectionChanged;
        private WidgetHotStateChangedDelegate _WidgetHotStateChanged;
        /// <summary>
        /// Set while the tabs are built, so that the first selection does not activate a widget
        /// before all tabs exist; BuildWidget activates the selected one at its end.
        /// </summary>
        private bool _Building;

        public TabControlWidget()
        {
            WidgetTemplate.AddTo(Resources);
        }

        /// <summary>
        /// Raised when the selected tab changes (not for selections inside the tabs).
        /// </summary>
        public new event SelectionChangedDelegate SelectionChanged
        {
            add { _SelectionChanged += value; }
            remove { _SelectionChanged -= value; }
        }

        public event WidgetHotStateChangedDelegate WidgetHotStateChanged
        {
            add { _WidgetHotStateChanged += value; }
            remove { _WidgetHotStateChanged -= value; }
        }

        public ILogger Logger { get; set; }
        public IClientDevice Device { get; set; }
        public OperationMode Mode { get; set; }

        public string WidgetName
        {
            get { return Name; }
        }

        /// <summary>
        /// The controller of the selected tab's widget.
        /// </summary>
        public IWidgetController Controller
        {
            get { return ActiveWidget == null ? null : ActiveWidget.Controller; }
        }

        /// <summary>
        /// The widgets in tab order.
        /// </summary>
        public UIWidgetCollection Widgets
        {
            get { return _Widgets; }
        }

        /// <summary>
        /// The selected tab's widget.
        /// </summary>
        public IWidget ActiveWidget
        {
            get
            {
                TabItem tab = SelectedItem as TabItem;
                return tab == null ? null : tab.Content as IWidget;
            }
        }

        public bool IsDirty
        {
            get { return _Widgets.Any(W => W != null && W.IsDirty); }
        }

        /// <summary>
        /// Builds one tab per widget of the widget set with the given name. A widget set child is
        /// a widget definition, or an element naming one.
        /// </summary>
        public void BuildWidget(string menuName)
        {
            if (Device == null || Device.UIConfiguration == null || Device.ControlFactory == null || Device.ResourceProvider == null)
            {
                Logger.Error(string.Format("TabControlWidget::BuildWidget: Failed to build the widgets of {0}. Device or Configuration is Null", menuName), LogType.FILE);
                return;
            }
            WidgetSetDefinition widgetSet = Device.UIConfiguration.GetWidgetSetDefinition(menuName);
            if (widgetSet == null)
            {
                Logger.Error(string.Format("TabControlWidget::BuildWidget: No widget set {0}", menuName), LogType.FILE);
                return;
            }

            _Building = true;
            foreach (IConfigurationElement element in widgetSet.Children)
            {
                WidgetDefinition definition = element as WidgetDefinition ?? Device.UIConfiguration.GetWidgetDefinition(element.Name);
                IWidget widget = definition == null ? null : Device.ControlFactory.CreateWidget(Device, definition, Mode);
                if (widget == null)
                {
                    Logger.Error(string.Format("TabControlWidget::BuildWidget: Failed to create the widget {0} of {1}", element.Name, menuName), LogType.FILE);
                    continue;
                }
                AddTab(definition, widget);
            }
            if (Items.Count > 0 && SelectedIndex < 0)
                SelectedIndex = 0;
            _Building = false;
            ActivateWidget(ActiveWidget);
        }

        /// <summary>
        /// Prepares a widget set built before for showing again: rebuilds its tabs if they were
        /// removed, else activates the selected one.
        /// </summary>
        public void Initialize()
        {
            if (Items.Count == 0)
                BuildWidget(Name);
            else
                ActivateWidget(ActiveWidget);
        }

        /// <summary>
        /// Reads the items of every tab's widget again.
        /// </summary>
        public void RefreshTabItems()
        {
            foreach (IWidget widget in _Widgets)
            {
                if (widget != null && widget.Controller != null)
                    widget.Controller.RefreshWidgetItems();
            }
        }

        public void SetControlState(bool enabled)
        {
            foreach (IWidget widget in _Widgets)
            {
                if (widget != null)
                    widget.SetEnableState(enabled);
            }
        }

        public void SetEnableState(bool enabled)
        {
            SetControlState(enabled);
        }

        /// <summary>
        /// Drops the unwritten changes of every widget.
        /// </summary>
        public void ClearHotItems()
        {
            foreach (IWidget widget in _Widgets)
            {
                if (widget != null)
                    widget.ClearHotItems();
            }
            ClearTabControlHotStyle();
        }

        public void ClearTabItemHotStyle(IWidget widget)
        {
            SetHotStyle(widget, false);
        }

        public void ClearTabControlHotStyle()
        {
            foreach (IWidget widget in _Widgets)
            {
                ClearTabItemHotStyle(widget);
            }
        }

        /// <summary>
        /// Removes and disposes every tab's widget.
        /// </summary>
        public void RemoveAll()
        {
            foreach (INotifyPropertyChanged item in _WatchedItems)
            {
                item.PropertyChanged -= OnItemPropertyChanged;
            }
            _WatchedItems.Clear();
            foreach (IWidget widget in _Widgets)
            {
                IDisposable disposable = widget as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            _Widgets.Clear();
            Items.Clear();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (_Building)
                return;
            ActivateWidget(ActiveWidget);
            if (_SelectionChanged != null)
                _SelectionChanged(this, e);
        }

        private void AddTab(WidgetDefinition definition, IWidget widget)
        {
            TabItem tab = new TabItem();
            tab.Header = new TextBlock { Text = Device.ResourceProvider.GetString(definition.Label ?? definition.Name) };
            tab.Content = widget;
            _Widgets.Add(widget);
            Items.Add(tab);

            if (widget.Controller == null)
                return;
            foreach (IDataItem item in widget.Controller.BindableItemCollection)
            {
                INotifyPropertyChanged notifier = item as INotifyPropertyChanged;
                if (notifier != null)
                {
                    notifier.PropertyChanged += OnItemPropertyChanged;
                    _WatchedItems.Add(notifier);
                }
            }
        }

        /// <summary>
        /// Shows the header of the widget's tab bold (hot) or normal.
        /// </summary>
        private void SetHotStyle(IWidget widget, bool hot)
        {
            TabItem tab = Items.OfType<TabItem>().FirstOrDefault(T => T.Content == widget);
            TextBlock header = tab == null ? null : tab.Header as TextBlock;
            if (header != null)
                header.FontWeight = hot ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
        }

        private void ActivateWidget(IWidget widget)
        {
            if (widget != null && widget.Controller != null)
                widget.Controller.Activate();
        }

        /// <summary>
        /// Marks the tab of the widget whose item changed its hot state, and tells the listeners.
        /// </summary>
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsHot")
                return;
            IWidget widget = _Widgets.FirstOrDefault(W => W != null && W.Controller != null && W.Controller.BindableItemCollection.Contains(sender as IDataItem));
            if (widget != null)
                SetHotStyle(widget, widget.IsDirty);
            if (_WidgetHotStateChanged != null)
                _WidgetHotStateChanged();
        }

        public void Dispose()
        {
            RemoveAll();
            _SelectionChanged = null;
            _WidgetHotStateChanged = null;
        }
    }

    /// <summary>
    /// Shows a framework widget (uDPI.UI.Widget, which is no WPF element) as the controls built for
    /// it, one under the other; the theme's data templates show those that are no WPF elements.
    /// </summary>
    internal static class WidgetTemplate
    {
        internal static void AddTo(ResourceDictionary resources)
        {
            FrameworkElementFactory controls = new FrameworkElementFactory(typeof(ItemsControl));
            controls.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Controls"));
            DataTemplate template = new DataTemplate(typeof(Widget));
            template.VisualTree = controls;
            resources[template.DataTemplateKey] = template;
        }
    }
}
