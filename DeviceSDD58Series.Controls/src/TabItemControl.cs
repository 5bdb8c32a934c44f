/*
 * Builds one tab whose header and body are created from a tab item definition. Initialize casts
 * Definition to TabItemDefinition and caps the width. BuildLayout then looks up the Header and
 * Body elements and asks the device's control factory to create the first child of each, storing
 * the results in Header and Content. The margin, enabled state and visibility are applied
 * afterwards, straight from the definition. Dispose disposes the header and content controls when
 * they implement IControl.
 */
using System.Linq;

namespace DeviceSDD58Series.Controls
{                                                           
    public class TabItemControl : System.Windows.Controls.TabItem, uDPI.UI.IControl, System.IDisposable
    {                                                                         
        public uDPI.Common.ControlDefinition Definition { get; set; }
        public uDPI.UI.IWidgetController Controller { get; set; }
        public uDPI.Device.IClientDevice Device { get; set; }
        public uDPI.Log.ILogger Logger { get; set; }
        /// <summary>
        /// Backing field for Enabled. It starts true and is not touched by Initialize, which writes
        /// IsEnabled directly.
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
                
                // Off the UI thread the update goes through a blocking Invoke at ApplicationIdle
                // priority, so PropertyChanged is raised only after IsEnabled has been set.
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
        /// <summary>
        /// Backing field for Visible. It starts false, and Initialize sets Visibility directly, so
        /// this field does not follow the definition's Visible value.
        /// </summary>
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
                        // The lambda captures this call's value, so a queued update applies
                        // exactly what was passed in.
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
        /// Handlers sit in this protected field behind explicit accessors and are invoked
        /// synchronously by OnPropertyChanged on the setter's thread.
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
            // Logger is used on every failure path without a check, so it must be set before
            // Initialize.
            if (this.Definition == null)
            {
                 this.Logger.Error(nameof(TabItemControl) + "::" + nameof(Initialize) + ": " + "Failed to Initialize TabItemControl. " + nameof(this.Definition) + " is null", uDPI.Log.LogType.FILE);
                return;
            }
            TabItemDefinition layout = this.Definition as TabItemDefinition;
            if (layout == null)
            {
                 this.Logger.Error(nameof(TabItemControl) + "::" + nameof(Initialize) + ": " + "Failed to Initialize TabItemControl. Unable to typecast " + nameof(this.Definition) + " to " + nameof(TabItemDefinition), uDPI.Log.LogType.FILE);
                return;
            }

            // Only a positive MaxWidth is applied; 0 or less keeps the current value.
            this.MaxWidth = this.Definition.MaxWidth > 0 ? this.Definition.MaxWidth : this.MaxWidth;

            // The header and body are built before the margin, enabled state and visibility are
            // set. A build failure only logs, so those properties are still applied.
            this.BuildLayout(layout);
            this.SetMargin(layout);
            this.IsEnabled = Definition.Enabled;
            this.Visibility = this.Definition.Visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// A single entry sets all four sides, so "8" gives Thickness(8). Otherwise the first four
        /// entries are read as left, top, right, bottom, as in "2,4,2,0". Two or three entries, or
        /// any entry that fails to parse, log at debug level and keep the current Margin. Empty
        /// entries are dropped first, so "8," counts as one entry.
        /// </summary>
        void SetMargin(uDPI.Common.ControlDefinition ctrlDefinition)
        {
            if (string.IsNullOrEmpty(ctrlDefinition.Margin))
            {
                 this.Logger.Debug(nameof(TabItemControl) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. No Margin definitions found", uDPI.Log.LogType.FILE);
                return;
            }
      
            string[] marginText = ctrlDefinition.Margin.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);

            double left, top, right, bottom;
            if (marginText.Count() == 1)
            {
                if (!double.TryParse(marginText[0], out left))
                {
                    this.Logger.Debug(nameof(TabItemControl) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. Left margin data " + marginText[0] + " is invalid", uDPI.Log.LogType.FILE);
                    return;
                }
                this.Margin = new System.Windows.Thickness(left);
                return;
            }

            if (marginText.Count() < 4)
            {
                 this.Logger.Debug(nameof(TabItemControl) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. Margin definition is invalid", uDPI.Log.LogType.FILE);
                return;
            }

            if (!double.TryParse(marginText[0], out left))
            {
                 this.Logger.Debug(nameof(TabItemControl) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. Left margin data " + marginText[0] + " is invalid", uDPI.Log.LogType.FILE);
                return;
            }
            if (!double.TryParse(marginText[1], out top))
            {
                 this.Logger.Debug(nameof(TabItemControl) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. Top margin data " + marginText[1] + " is invalid", uDPI.Log.LogType.FILE);
                return;
            }
            if (!double.TryParse(marginText[2], out right))
            {
                 this.Logger.Debug(nameof(TabItemControl) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. Right margin data " + marginText[2] + " is invalid", uDPI.Log.LogType.FILE);
                return;
            }
            if (!double.TryParse(marginText[3], out bottom))
            {
                 this.Logger.Debug(nameof(TabItemControl) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. Bottom margin data " + marginText[3] + " is invalid", uDPI.Log.LogType.FILE);
                return;
            }

            this.Margin = new System.Windows.Thickness(left, top, right, bottom);
        }
        void BuildLayout(TabItemDefinition layout)
        {
            if (layout == null)
            {
                 this.Logger.Error(nameof(TabItemControl) + "::" + nameof(BuildLayout) + ": " + "Failed to build TabItemControl. Layout Definition is null", uDPI.Log.LogType.FILE);
                return;
            }

            // Factory and Controller are checked up front because both the header and the body are
            // created through them.
            if (this.Device == null || this.Device.ControlFactory == null || this.Controller == null)
            {
                 this.Logger.Error(nameof(TabItemControl) + "::" + nameof(BuildLayout) + ": " + "Failed to build TabItemControl. " + nameof(this.Device) + " or " + nameof(this.Device.ControlFactory) + " or " + nameof(this.Controller) + " object is null", uDPI.Log.LogType.FILE);
                return;
            }

            // The Header element must exist and be a TabHeaderDefinition. Otherwise the method
            // returns before the body is looked at, so Content stays unset as well.
            TabHeaderDefinition headerDef = layout.GetElement("Header") as TabHeaderDefinition;
            if(headerDef == null)
            {
                 this.Logger.Error(nameof(TabItemControl) + "::" + nameof(BuildLayout) + ": " + "Failed to Get Element Header. Unable to typeCast Header to TabHeaderDefinition", uDPI.Log.LogType.FILE);
                return;
            }

            // Only the first header child is used, since the loop exits after one pass. Whatever
            // the factory returns, including null, becomes Header, and an empty child list leaves
            // Header unchanged.
            foreach (uDPI.Configuration.IConfigurationElement child in headerDef.Children)
            {
                uDPI.Common.ControlDefinition childControlDefinition = (uDPI.Common.ControlDefinition)child;
                this.Header = this.Device.ControlFactory.CreateControl(this.Controller, childControlDefinition);
            
                break;
            }

            TabBodyDefinition bodyDef = layout.GetElement("Body") as TabBodyDefinition;
            if (bodyDef == null)
            {
                 this.Logger.Error(nameof(TabItemControl) + "::" + nameof(BuildLayout) + ": " + "Failed to Get Element Body. Unable to typeCast Body to TabBodyDefinition", uDPI.Log.LogType.FILE);
                return;
            }

            // The body follows the same rule: the first child's control becomes Content, and any
            // further children are ignored.
            foreach (uDPI.Configuration.IConfigurationElement child in bodyDef.Children)
            {
                uDPI.Common.ControlDefinition childControlDefinition = (uDPI.Common.ControlDefinition)child;
                this.Content = this.Device.ControlFactory.CreateControl(this.Controller, childControlDefinition);

                break;
            }
        }
        #region IDisposable
        public void Dispose()
        {
            this.Dispose(true);

        }
        public virtual void Dispose(bool disposing)
        {
            // Header and Content are disposed only when they implement IControl. Neither is
            // cleared, and Logger stays set.
            if (disposing)
            {
                uDPI.UI.IControl headerControl = this.Header as uDPI.UI.IControl;
                if (headerControl != null)
                {
                    headerControl.Dispose();
                }
                uDPI.UI.IControl contentControl = this.Content as uDPI.UI.IControl;
                if (contentControl != null)
                {
                    contentControl.Dispose();
                }
                this.Device = null;
                this.Controller = null;
                this.Definition = null;
            }
        }
        #endregion
    }
}
