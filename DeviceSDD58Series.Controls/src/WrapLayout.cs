/*
 * A WrapPanel layout control built from a WrapLayoutDefinition. Initialize applies orientation,
 * alignment, width limits and margin from Definition and has the device's control factory create
 * each child control, which it adds as panel children. Definition, Controller, Device and Logger
 * need to be set before Initialize is called. Enabled and Visible keep backing fields, push their
 * values to IsEnabled and Visibility (through the dispatcher when called off the UI thread) and
 * raise PropertyChanged. Dispose disposes each child that is an IControl or a ScrollViewer
 * wrapping one, then empties the panel.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;

using uDPI;
using uDPI.UI;
using uDPI.Log;
using uDPI.Common;
using uDPI.Device;

namespace DeviceSDD58Series.Controls
{
    public class WrapLayout : WrapPanel, IControl, IDisposable
    {
        public ControlDefinition Definition { get; set; }
        public IWidgetController Controller { get; set; }
        public IClientDevice Device { get; set; }
        public ILogger Logger { get; set; }

        /// <summary>
        /// Public field: assigning it directly skips the IsEnabled update and the change
        /// notification that the Enabled property performs.
        /// </summary>
        public bool _enabled;
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;

                // Off the UI thread, the update is queued at ApplicationIdle, so PropertyChanged
                // fires before IsEnabled changes. The queued action reads _enabled when it runs,
                // so after two quick sets only the latest value is applied.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.BeginInvoke(new Action(() => { IsEnabled = _enabled; }), DispatcherPriority.ApplicationIdle);
                }
                else
                {
                    IsEnabled = _enabled;
                }

                OnPropertyChanged("Enabled");
            }
        }

        public bool _visible;
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;

                // Unlike Enabled, the queued action captures value. Each queued call therefore
                // applies its own value, in the order the calls were made.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.BeginInvoke(new Action(() => { Visibility = (value ? Visibility.Visible : Visibility.Collapsed); }), DispatcherPriority.ApplicationIdle);
                }
                else
                {
                    Visibility = (value ? Visibility.Visible : Visibility.Collapsed);
                }

                OnPropertyChanged("Visible");
            }
        }

        protected PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        protected void OnPropertyChanged(string info)
        { 
            if (_propertyChanged != null) _propertyChanged(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Logs an error and returns when Definition is missing or is not a WrapLayoutDefinition.
        /// Otherwise it sets orientation and alignment, then the width limits, then builds the
        /// children, then sets the margin and keyboard navigation. It ends by applying
        /// Definition.Enabled. A margin that cannot be parsed only logs at debug level and leaves
        /// Margin unchanged.
        /// </summary>
        public void Initialize()
        {
            if (Definition == null)
            {
                Logger.Error(string.Format("WrapLayout::Initialize: Failed to Initialize Wrap Layout. Definition is null"));
                return;
            }

            WrapLayoutDefinition wrapLayout = Definition as WrapLayoutDefinition;
            if (wrapLayout == null)
            {
                Logger.Error(string.Format("WrapLayout::Initialize: Failed to Initialize Wrap Layout. Unable to typecast Definition to WrapLayoutDefinition"));
                return;
            }

            SetOrientation(wrapLayout);

            SetAlignments(wrapLayout);

            // -1 means keep the current Width and MinWidth, but MaxWidth uses 0 for that. For
            // example, MaxWidth 0 keeps the WPF default of infinity, while MaxWidth -1 is passed
            // through as the value.
            this.Width = Definition.Width != -1 ? Definition.Width : this.Width;
            this.MinWidth = Definition.MinWidth != -1 ? Definition.MinWidth : this.MinWidth;
            this.MaxWidth = Definition.MaxWidth != 0 ? Definition.MaxWidth : this.MaxWidth;

            BuildLayout(wrapLayout);

            SetMargin(wrapLayout);

            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Continue);

            // Through Enabled, so its backing field and IsEnabled agree.
            this.Enabled = Definition.Enabled;
        }

        private void SetOrientation(WrapLayoutDefinition wrapLayout)
        {
            // Only the exact, case-sensitive text "Vertical" gives vertical. Anything else,
            // including "vertical", gives horizontal.
            Orientation = (wrapLayout.Orientation == "Vertical") ? System.Windows.Controls.Orientation.Vertical : System.Windows.Controls.Orientation.Horizontal;
        }

        private void SetAlignments(WrapLayoutDefinition layout)
        {
            // Matching is case-insensitive. An unmatched vertical value leaves VerticalAlignment
            // as it was, while an unmatched horizontal value falls back to Center.
            if (layout.VerticalAlignment.ToLower() == "center")
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Center;
            }
            else if (layout.VerticalAlignment.ToLower() == "bottom")
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            }

            if (layout.HorizontalAlignment.ToLower() == "right")
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            }
            else if (layout.HorizontalAlignment.ToLower() == "left")
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            }
            else
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }
        }

        /// <summary>
        /// Expects "left,top,right,bottom", for example "5,10,5,10" gives Thickness(5,10,5,10).
        /// Empty entries are dropped, so "1,,2,3,4" yields left 1, top 2, right 3, bottom 4.
        /// Entries beyond the fourth are ignored. Parsing uses the current culture, and any bad
        /// value leaves Margin unchanged.
        /// </summary>
        private void SetMargin(ControlDefinition ctrlDefinition)
        {
            if (string.IsNullOrEmpty(ctrlDefinition.Margin))
            {
                Logger.Debug(string.Format("WrapLayout::SetMargin: Failed to set Margin. No Margin definitions found"));
                return;
            }

            string[] marginText = ctrlDefinition.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if (marginText.Count() < 4)
            {
                Logger.Debug("WrapLayout::SetMargin: Failed to set Margin. Margin definition is invalid");
                return;
            }

            double margin_left;
            if (!double.TryParse(marginText[0], out margin_left))
            {
                Logger.Debug(string.Format("WrapLayout::SetMargin: Failed to set Margin. Left margin data {0} is invalid", marginText[0]));
                return;
            }

            double margin_top;
            if (!double.TryParse(marginText[1], out margin_top))
            {
                Logger.Debug(string.Format("WrapLayout::SetMargin: Failed to set Margin. Top margin data {0} is invalid", marginText[1]));
                return;
            }

            double margin_right;
            if (!double.TryParse(marginText[2], out margin_right))
            {
                Logger.Debug(string.Format("WrapLayout::SetMargin: Failed to set Margin. Right margin data {0} is invalid", marginText[2]));
                return;
            }

            double margin_bottom;
            if (!double.TryParse(marginText[3], out margin_bottom))
            {
                Logger.Debug(string.Format("WrapLayout::SetMargin: Failed to set Margin. Bottom margin data {0} is invalid", marginText[3]));
                return;
            }

            Margin = new Thickness(margin_left, margin_top, margin_right, margin_bottom);
        }

        /// <summary>
        /// Creates one control per child definition in order. A null child stops the loop, but
        /// controls already added stay in the panel.
        /// </summary>
        private void BuildLayout(LayoutDefinition layout)
        {
            if (layout == null) 
            {
                Logger.Error(string.Format("WrapLayout::BuildLayout: Failed to build Wrap Layout. Layout Definition is null"));
                return;
            }

            if (layout.Children == null)
            {
                Logger.Error(string.Format("WrapLayout::BuildLayout: Failed to build Wrap Layout. Children control definition is null "));
                return;
            }

            if (Device == null)
            {
                Logger.Error(string.Format("WrapLayout::BuildLayout: Failed to build Wrap Layout. Device object is null"));
                return;
            }

            foreach (ControlDefinition childDefinition in layout.Children)
            {
                ControlDefinition control = childDefinition;
                if (control == null)
                {
                    Logger.Error(string.Format("WrapLayout::BuildLayout: Failed to build Wrap Layout. Children control definition is null"));
                    return;
                }

                AddControl(control);

                // A wave option set is added first, then each of its nested definitions is added
                // directly to this panel as siblings. The panel's Height is taken from the set
                // unless it is -1.
                if (control.TypeOf == "WaveOptionSet" && control.Children.Count > 0)
                {
                    WaveOptionSetDefinition waveOptionset = control as WaveOptionSetDefinition;

                    if (waveOptionset != null && waveOptionset.Height != -1)
                    {
                        Height = waveOptionset.Height;
                    }

                    foreach (ControlDefinition nestedDefinition in control.Children)
                    {
                        AddControl(nestedDefinition);
                    }
                }
                
            }
        }

        /// <summary>
        /// Logs an error and adds nothing when the device, its factory or the controller is
        /// missing, or when the factory returns null. The created control is cast to UIElement, so
        /// it must be one.
        /// </summary>
        private void AddControl(ControlDefinition controlDefinition)
        {
            if (Device == null || Device.ControlFactory == null || Controller == null)
            {
                Logger.Error(string.Format("WrapLayout::AddControl: Failed to create control for the definition {0}. Device or ControlFactory or Controller object is null", controlDefinition.Name));
                return;
            }

            IControl control = Device.ControlFactory.CreateControl(Controller, controlDefinition);
            if (control == null)
            {
                Logger.Error(string.Format("WrapLayout::AddControl: Failed to create control for the definition {0} ", controlDefinition.Name));
                return;
            }

            Children.Add((UIElement)control);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// A ScrollViewer child is unwrapped so that the IControl it hosts is disposed. After
        /// disposal the panel's children are cleared and Device is dropped. Definition, Controller
        /// and Logger keep their values.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Children != null)
                {
                    foreach (object child in Children)
                    {
                        if (child == null)
                        {
                            continue;
                        }

                        IControl control = null;

                        if (child is IControl)
                        {
                            control = child as IControl;
                        }
                        else if (child is ScrollViewer)
                        {
                            ScrollViewer scrollWrapper = child as ScrollViewer;
                            if (scrollWrapper != null)
                            {
                                control = scrollWrapper.Content as IControl;
                            }
                        }

                        if (control != null)
                            control.Dispose();
                    }

                    Children.Clear();
                }

                Device = null;
            }
        }
    }
}
