/*
 * Builds a tab control whose tabs come from a tab control definition. Initialize casts Definition
 * to TabControlDefinition, caps the width and applies the margin. BuildLayout then creates one
 * control per TabItemDefinition child through the device's control factory and appends it to
 * Items. Each failed check logs to file and returns, so tabs created before a failure stay.
 * Dispose moves itself onto the UI thread, disposes every tab and clears Items.
 */
using System.Linq;

namespace DeviceSDD58Series.Controls
{                                                           
    public class TabControlLayout : System.Windows.Controls.TabControl, uDPI.UI.IControl, System.IDisposable
    {                                                                         
        public uDPI.Common.ControlDefinition Definition { get; set; }
        public uDPI.Device.IClientDevice Device { get; set; }
        public uDPI.UI.IWidgetController Controller { get; set; }
        public uDPI.Log.ILogger Logger { get; set; }
        /// <summary>
        /// Backing field for Enabled. It starts true, and Initialize writes IsEnabled directly
        /// rather than through Enabled, so this field is not updated from the definition.
        /// </summary>
        public bool _enabled = true;
        public bool Enabled
        {
            get
            {
                return this._enabled;
            }
            set
            {
                this._enabled = value;

                // Off the UI thread the update runs through a blocking Invoke at ApplicationIdle
                // priority. The setter waits for the dispatcher to go idle, so IsEnabled is set
                // before PropertyChanged is raised.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        this.IsEnabled = this._enabled;
                    }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                }
                else
                {
                    this.IsEnabled = this._enabled;
                }

                this.OnPropertyChanged(nameof(this.Enabled));
            }
        }
        public bool _visible;
        public bool Visible
        {
            get
            {
                return this._visible;
            }
            set
            {
                this._visible = value;

                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        // The lambda captures this call's value; false collapses the tab control
                        // out of layout.
                        this.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                }
                else
                {
                    this.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                }

                this.OnPropertyChanged(nameof(this.Visible));
            }
        }
        /// <summary>
        /// Handlers live in this protected field behind explicit accessors; OnPropertyChanged
        /// invokes it synchronously on the setter's thread.
        /// </summary>
        protected System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }

        protected void OnPropertyChanged(string info)
        {
            if (this._propertyChanged != null)
                this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
        }
        public virtual void Initialize()
        {
            if (this.Definition == null)
            {
                this.Logger.Error(nameof(TabControlLayout) + "::" + nameof(Initialize) + ": " + "Failed to Initialize TabControl Layout. " + nameof(this.Definition) + " is null", uDPI.Log.LogType.FILE);
                return;
            }
            TabControlDefinition layout = this.Definition as TabControlDefinition;
            if (layout == null)
            {
                this.Logger.Error(nameof(TabControlLayout) + "::" + nameof(Initialize) + ": " + "Failed to Initialize TabControl Layout. Unable to typecast " + nameof(this.Definition) + " to " + nameof(TabControlDefinition), uDPI.Log.LogType.FILE);
                return;
            }
            // Only a positive MaxWidth is applied. 0 or a negative value keeps the current
            // MaxWidth, which in WPF defaults to infinity.
            this.MaxWidth = this.Definition.MaxWidth > 0 ? this.Definition.MaxWidth : this.MaxWidth;
            // The margin is applied before the tabs are built. IsEnabled is set last and directly,
            // so neither _enabled nor PropertyChanged reflects the definition's value.
            this.SetMargin(layout);
            this.BuildLayout(layout);
            this.IsEnabled = this.Definition.Enabled;
        }


        /// <summary>
        /// The margin string is read as left, top, right, bottom after empty entries are dropped,
        /// so "4,0,4,0" gives Thickness(4,0,4,0). Fewer than four entries, or an unparsable entry,
        /// logs at debug level and keeps the current Margin. Entries beyond four are ignored.
        /// </summary>
        void SetMargin(uDPI.Common.ControlDefinition ctrlDefinition)
        {
            if (string.IsNullOrEmpty(ctrlDefinition.Margin))
            {
                 this.Logger.Debug(nameof(TabControlLayout) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. No Margin definitions found", uDPI.Log.LogType.FILE);
                return;
            }
      
            string[] marginText = ctrlDefinition.Margin.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);

            if(marginText.Count() < 4)
            {
                 this.Logger.Debug(nameof(TabControlLayout) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. Margin definition is invalid", uDPI.Log.LogType.FILE);
                return;
            }

            double left, top, right, bottom;
            if (!double.TryParse(marginText[0], out left))
            {
                 this.Logger.Debug(nameof(TabControlLayout) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. Left margin data " + marginText[0] + " is invalid", uDPI.Log.LogType.FILE);
                return;
            }
            if (!double.TryParse(marginText[1], out top))
            {
                 this.Logger.Debug(nameof(TabControlLayout) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. Top margin data " + marginText[1] + " is invalid", uDPI.Log.LogType.FILE);
                return;
            }
            if (!double.TryParse(marginText[2], out right))
            {
                 this.Logger.Debug(nameof(TabControlLayout) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. Right margin data " + marginText[2] + " is invalid", uDPI.Log.LogType.FILE);
                return;
            }
            if (!double.TryParse(marginText[3], out bottom))
            {
                 this.Logger.Debug(nameof(TabControlLayout) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. Bottom margin data " + marginText[3] + " is invalid", uDPI.Log.LogType.FILE);
                return;
            }

            this.Margin = new System.Windows.Thickness(left, top, right, bottom);
        }
        void BuildLayout(TabControlDefinition layout)
        {
            if (layout == null)
            {
                this.Logger.Error(nameof(TabControlLayout) + "::" + nameof(BuildLayout) + ": " + "Failed to build TabControl Layout. Layout Definition is null", uDPI.Log.LogType.FILE);
                return;
            }
            // An empty Children list builds no tabs and logs nothing.
            if (layout.Children == null)
            {
                this.Logger.Error(nameof(TabControlLayout) + "::" + nameof(BuildLayout) + ": " + "Failed to build TabControl Layout. Children control definition is null ", uDPI.Log.LogType.FILE);
                return;
            }

            // The factory and Controller are checked once here, before the loop, so the loop can
            // call CreateControl without further checks.
            if (this.Device == null || this.Device.ControlFactory == null || this.Controller == null)
            {
                this.Logger.Error(nameof(TabControlLayout) + "::" + nameof(BuildLayout) + ": " + "Failed to build TabControl Layout. " + nameof(this.Device) + " or " + nameof(this.Device.ControlFactory) + " or " + nameof(this.Controller) + " object is null", uDPI.Log.LogType.FILE);
                return;
            }

            foreach (uDPI.Configuration.IConfigurationElement child in layout.Children)
            {
                // A child that is not a TabItemDefinition reads as null, so the check below logs
                // it and ends the build.
                TabItemDefinition childControlDefinition = child as TabItemDefinition;
                if (childControlDefinition == null)
                {
                    this.Logger.Error(nameof(TabControlLayout) + "::" + nameof(Initialize) + ": " + "Failed to Initialize TabControl Layout. Children control definition is null", uDPI.Log.LogType.FILE);
                    return;
                }

                // Each tab definition is passed to the same factory with this control's
                // Controller. A null result logs and ends the build, so later tabs are never
                // created.
                uDPI.UI.IControl ctrl = this.Device.ControlFactory.CreateControl(this.Controller, childControlDefinition);

                if (ctrl == null)
                {
                    this.Logger.Error(nameof(TabControlLayout) + "::" + "AddControl" + ": " + "Failed to create control for the definition " + childControlDefinition.Name + " ", uDPI.Log.LogType.FILE);
                    return;
                }
                 // The created control goes into Items as it is; Dispose later iterates Items as
                 // IControl values.
                 this.Items.Add(ctrl);
            }
        }
        #region IDisposable
        public void Dispose()
        {
             this.Dispose(true);
        }
        public virtual void Dispose(bool disposing)
        {
            // The tabs are WPF elements, so from another thread the whole disposal runs on the UI
            // thread, with a blocking Invoke.
            if (!this.Dispatcher.CheckAccess())
            {
                // Invoke blocks until the UI thread has run the nested Dispose, so on return the
                // tabs are already disposed.
                this.Dispatcher.Invoke(new System.Action(() => this.Dispose(disposing)));
                return;
            }
            if (disposing)
            {
                if (this.Items != null)
                {
                    // Every item is read as an IControl, matching what BuildLayout adds. Each is
                    // disposed before Items is cleared, so the control holds no disposed tabs
                    // afterwards.
                    foreach (uDPI.UI.IControl childControl in this.Items)
                    {
                        if (childControl != null)
                        {
                            childControl.Dispose();
                        }
                    }

                    if (this.Dispatcher.CheckAccess())
                    {
                        this.Items.Clear();

                    }
                    else
                    {
                        this.Dispatcher.Invoke(new System.Action(() =>
                        {
                            this.Items.Clear();
                        }));
                    }
                }
                // References are cleared after the tabs are disposed. Logger is kept, and
                // Dispose(false) does nothing.
                this.Device = null;
                this.Controller = null; 
                this.Definition = null;
            }
        }
        #endregion
    }
}
