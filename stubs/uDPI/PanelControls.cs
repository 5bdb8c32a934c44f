// Stand-in for the maker's framework: uDPI.UI controls that the product's layouts place in their WPF panels (label, data item editor, popup and method launcher).
// They are WPF elements: each shows itself (a text, a label beside the data item's editor, a button), enabled and shown as its Enabled and Visible say.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using uDPI.Common;
using uDPI.Data;
using uDPI.Device;
using uDPI.Log;

namespace uDPI.UI
{
    /// <summary>What a WPF control keeps: its definition, device, controller and logger; Enabled and Visible are the element's own state.</summary>
    public abstract class PanelControlBase : ContentControl, IControl
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ControlDefinition Definition { get; set; }
        public IClientDevice Device { get; set; }
        public IWidgetController Controller { get; set; }
        public ILogger Logger { get; set; }

        public bool Enabled
        {
            get { return IsEnabled; }
            set { IsEnabled = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Enabled")); }
        }

        public bool Visible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Visible")); }
        }

        /// <summary>Takes the definition's Enabled and Visible.</summary>
        public virtual void Initialize()
        {
            Margin = new Thickness(2);
            Enabled = Definition.Enabled;
            Visible = Definition.Visible;
        }

        protected string GetLabel() { return Device?.ResourceProvider.GetString(Definition?.Label); }

        public virtual void Dispose()
        {
            PropertyChanged = null;
            Device = null;
            Controller = null;
        }
    }

    /// <summary>Shows the text of its definition's label.</summary>
    public class LabelControl : PanelControlBase
    {
        public override void Initialize()
        {
            base.Initialize();
            Content = GetLabel();
        }
    }

    /// <summary>
    /// Shows and edits one device variable: the variable's label beside its bindable data item, which
    /// its widget reads and writes and the theme's template for the item's type shows.
    /// </summary>
    public class DataItemControl : PanelControlBase
    {
        public IDataItem DataItem { get; private set; }

        public override void Initialize()
        {
            base.Initialize();
            var variable = (Definition as DataItemControlDefinition)?.Variable;
            DataItem = Device.CreateBindableDataItem(variable, Controller.Mode);
            if (DataItem != null) (Controller as WidgetController)?.AddItem(DataItem);
            var row = new StackPanel { Orientation = Orientation.Horizontal };
            row.Children.Add(new TextBlock { Text = Device.ResourceProvider.GetString(Device.FDADeviceConfiguration.GetVariableDefinition(variable)?.Label ?? variable),
                Width = 160, VerticalAlignment = VerticalAlignment.Center });
            row.Children.Add(new ContentPresenter { Content = DataItem });
            Content = row;
        }
    }

    /// <summary>A button that asks the frame to show a popup or run a method.</summary>
    public class LauncherControl : PanelControlBase
    {
        public override void Initialize()
        {
            base.Initialize();
            var button = new Button { Content = GetLabel(), Padding = new Thickness(8, 2, 8, 2) };
            button.Click += (sender, e) => Launch();
            Content = button;
        }

        public void Launch()
        {
            var definition = (LauncherControlDefinition)Definition;
            if (!string.IsNullOrEmpty(definition.Method)) Device.FrameUi.LaunchMethod(definition.Method);
            else Device.FrameUi.LaunchPopup(definition.Popup);
        }
    }
}
