/*
 * Builds a stack panel whose children come from a stack layout definition. Initialize first reads
 * orientation, alignment and size from the StackLayoutDefinition. BuildLayout then creates one
 * control per child definition through the device's control factory, adding the nested children of
 * any wave option set right after it. Margin, tab navigation and enabled state are applied last.
 * Failed checks log and stop that step rather than throwing. Enabled and Visible update the WPF
 * element asynchronously when called off the UI thread, and Dispose disposes each child, looking
 * through scroll viewer wrappers.
 */
using System.Linq;
using System.Windows.Input;



namespace DeviceSDD58Series.Controls
{                                                           
    public class StackLayout : System.Windows.Controls.StackPanel, uDPI.UI.IControl, System.IDisposable
    {                                                                         
        public uDPI.Common.ControlDefinition Definition { get; set; }
        public uDPI.UI.IWidgetController Controller { get; set; }
        public uDPI.Device.IClientDevice Device { get; set; }
        public uDPI.Log.ILogger Logger { get; set; }
        /// <summary>
        /// Backing field for Enabled. It starts false until Initialize copies the definition's
        /// value in through the property.
        /// </summary>
        public bool _enabled;
        public bool Enabled
        {
            get
            {
                return this._enabled;
            }
            set
            {
                this._enabled = value;
                // Off the UI thread the update is queued with BeginInvoke and the setter does not
                // wait, so PropertyChanged below can fire before IsEnabled actually changes. The
                // lambda reads _enabled when it runs, so several quick writes end with the last
                // value.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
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
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        // The lambda captures the value passed to this call, so each queued update
                        // applies its own value in queue order. False gives Collapsed, which takes
                        // the panel out of layout.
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
        /// Explicit accessors store handlers in this protected field; OnPropertyChanged invokes it
        /// synchronously on the calling thread.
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
        public void Initialize()
        {
            if (this.Definition == null)
            {
                this.Logger.Error(nameof(StackLayout) + "::" + nameof(Initialize) + ": " + "Failed to Initialize Stack Layout. " + nameof(this.Definition) + " is null", uDPI.Log.LogType.FILE);
                return;
            }
            StackLayoutDefinition stackLayout = this.Definition as StackLayoutDefinition;
            if (stackLayout == null)
            {
                this.Logger.Error(nameof(StackLayout) + "::" + nameof(Initialize) + ": " + "Failed to Initialize Stack Layout. Unable to typecast " + nameof(this.Definition) + " to " + nameof(StackLayoutDefinition), uDPI.Log.LogType.FILE);
                return;
            }
       
            // Orientation and alignment are set first, then the sizes. A definition value of -1
            // keeps the current WPF value, so Height stays NaN (auto) and MinWidth stays 0 by
            // default. Any other value, including 0, is applied.
            this.SetOrientation(stackLayout);
            this.SetAlignments(stackLayout);
            this.Height = stackLayout.Height != -1 ? stackLayout.Height : this.Height;
            this.MinWidth = stackLayout.MinWidth != -1 ? stackLayout.MinWidth : this.MinWidth;
            this.Width = stackLayout.Width != -1 ? stackLayout.Width : this.Width;

            // BuildLayout runs after the sizes, so a wave option set child with its own Height
            // replaces the Height set above. Margin, tab navigation and enabled state follow once
            // the children exist.
            this.BuildLayout(stackLayout);
            this.SetMargin(stackLayout);

            // Continue lets Tab move past the last child to the next focusable element outside the
            // panel, instead of stopping or cycling inside it.
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Continue);
            // Through Enabled, so _enabled and IsEnabled agree.
            this.Enabled = this.Definition.Enabled;
        }

        /// <summary>
        /// Matching ignores case, but ToLower is called directly, so both alignment strings must be
        /// non-null. A vertical value other than center or bottom leaves VerticalAlignment as it
        /// was (Stretch by default). Any horizontal value other than right or left, including an
        /// empty string, centres the panel.
        /// </summary>
        void SetAlignments(StackLayoutDefinition stackLayout)
        {
            if (stackLayout.VerticalAlignment.ToLower() == "center")
            {
                this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            }
            else if (stackLayout.VerticalAlignment.ToLower() == "bottom")
            {
                this.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            }

            if (stackLayout.HorizontalAlignment.ToLower() == "right")
            {
                this.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            }
            else if (stackLayout.HorizontalAlignment.ToLower() == "left")
            {
                this.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            }
            else
            {
                this.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }
        }
        void SetOrientation(StackLayoutDefinition layout)
        {
            // The match is exact and case-sensitive: "Horizontal" stacks sideways, while
            // "horizontal", null or any other text gives Vertical.
            this.Orientation = layout.Orientation == "Horizontal" ?  System.Windows.Controls.Orientation.Horizontal : System.Windows.Controls.Orientation.Vertical;
        }

        /// <summary>
        /// The margin string is read as left, top, right, bottom. Empty entries are dropped before
        /// counting, so "10,,5,10,5" becomes 10, 5, 10, 5. Entries past the fourth are ignored, so
        /// "1,2,3,4,9" gives Thickness(1,2,3,4). Fewer than four entries, or any entry that
        /// double.TryParse rejects under the current culture, logs at debug level and leaves Margin
        /// unchanged.
        /// </summary>
        void SetMargin(uDPI.Common.ControlDefinition ctrlDefinition)
        {
            if (string.IsNullOrEmpty(ctrlDefinition.Margin))
            {
                 this.Logger.Debug(nameof(StackLayout) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. No Margin definitions found", uDPI.Log.LogType.FILE);
                return;
            }
      
            string[] marginText = ctrlDefinition.Margin.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);

            if(marginText.Count() < 4)
            {
                 this.Logger.Debug(nameof(StackLayout) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. Margin definition is invalid", uDPI.Log.LogType.FILE);
                return;
            }

            double left, top, right, bottom;
            if (!double.TryParse(marginText[0], out left))
            {
                 this.Logger.Debug(nameof(StackLayout) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. Left margin data " + marginText[0] + " is invalid", uDPI.Log.LogType.FILE);
                return;
            }
            if (!double.TryParse(marginText[1], out top))
            {
                 this.Logger.Debug(nameof(StackLayout) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. Top margin data " + marginText[1] + " is invalid", uDPI.Log.LogType.FILE);
                return;
            }
            if (!double.TryParse(marginText[2], out right))
            {
                 this.Logger.Debug(nameof(StackLayout) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. Right margin data " + marginText[2] + " is invalid", uDPI.Log.LogType.FILE);
                return;
            }
            if (!double.TryParse(marginText[3], out bottom))
            {
                 this.Logger.Debug(nameof(StackLayout) + "::" + nameof(SetMargin) + ": " + "Failed to set Margin. Bottom margin data " + marginText[3] + " is invalid", uDPI.Log.LogType.FILE);
                return;
            }

            this.Margin = new System.Windows.Thickness(left, top, right, bottom);
        }

        void BuildLayout(uDPI.Common.LayoutDefinition layout)
        {
            if (layout == null)
            {
                this.Logger.Error(nameof(StackLayout) + "::" + nameof(BuildLayout) + ": " + "Failed to build Stack Layout. Layout Definition is null", uDPI.Log.LogType.FILE);
                return;
            }
            // Only Device is checked here. ControlFactory and Controller are checked for each
            // child in AddControl, so a missing factory logs one error per child.
            if (layout.Children == null)
            {
                this.Logger.Error(nameof(StackLayout) + "::" + nameof(BuildLayout) + ": " + "Failed to build Stack Layout. Children control definition is null ", uDPI.Log.LogType.FILE);
                return;
            }

            if (this.Device == null)
            {
                this.Logger.Error(nameof(StackLayout) + "::" + nameof(BuildLayout) + ": " + "Failed to build Stack Layout. Device object is null", uDPI.Log.LogType.FILE);
                return;
            }

            foreach (uDPI.Configuration.IConfigurationElement child in layout.Children)
            {
                uDPI.Common.ControlDefinition childControlDefinition = (uDPI.Common.ControlDefinition)child;

                // A null entry ends the whole build, and the controls already added stay in place.
                if (childControlDefinition == null)
                {
                    this.Logger.Error(nameof(StackLayout) + "::" + nameof(BuildLayout) + ": " + "Failed to build Stack Layout. Children control definition is null", uDPI.Log.LogType.FILE);
                    return;
                }
                this.AddControl(childControlDefinition);
                // A wave option set with children has them added flat into this same panel,
                // straight after the set's own control, not inside it. For children [A, W(x, y),
                // B] the panel order is A, W, x, y, B. The nested children are still added even if
                // the set's own control failed to build.
                if (childControlDefinition.TypeOf == "WaveOptionSet" && childControlDefinition.Children.Count > 0)
                {

                    WaveOptionSetDefinition waveOptionSetDefinition = childControlDefinition as WaveOptionSetDefinition;

                    // A set Height other than -1 overrides the panel's Height; with several sets,
                    // the last one wins.
                    if (waveOptionSetDefinition != null && waveOptionSetDefinition.Height != -1)
                    {
                        this.Height = waveOptionSetDefinition.Height;
                    }

                    foreach (uDPI.Configuration.IConfigurationElement nestedChild in childControlDefinition.Children)
                    {
                        uDPI.Common.ControlDefinition nestedDefinition = (uDPI.Common.ControlDefinition)nestedChild;
                        this.AddControl(nestedDefinition);
                    }
                }
            }
        }
        /// <summary>
        /// A failed check or a null factory result logs and returns from this call only.
        /// BuildLayout carries on with the next child, and the failed one is simply absent.
        /// </summary>
        void AddControl(uDPI.Common.ControlDefinition controlDefinition)
        {
            if (this.Device == null || this.Device.ControlFactory == null || this.Controller == null)
            {
                this.Logger.Error(nameof(StackLayout) + "::" + nameof(AddControl) + ": " + "Failed to create control for the definition " + controlDefinition.Name + ". " + nameof(this.Device) + " or " + nameof(this.Device.ControlFactory) + " or " + nameof(this.Controller) + " object is null", uDPI.Log.LogType.FILE);
                return;
            }

            uDPI.UI.IControl ctrl = this.Device.ControlFactory.CreateControl(this.Controller, controlDefinition);

            if (ctrl == null)
            {
                this.Logger.Error(nameof(StackLayout) + "::" + nameof(AddControl) + ": " + "Failed to create control for the definition " + controlDefinition.Name + " ", uDPI.Log.LogType.FILE);
                return;
            }
           
            // Children keep the order of the AddControl calls: definition order, with wave option
            // set children inlined.
            this.Children.Add(ctrl as System.Windows.UIElement);
            
        }
        #region IDisposable
        public void Dispose()
        {
            this.Dispose(true);
        }
        public virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each child is disposed either directly, when it implements IControl, or through
                // the Content of a ScrollViewer that wraps it; any other element is left alone.
                // The children stay in the panel after disposal, and Logger is kept.
                if (this.Children != null)
                {
                    foreach (System.Windows.UIElement element in this.Children)
                    {
                        if (element != null)
                        {
                            uDPI.UI.IControl childControl = null;
                            if (element is uDPI.UI.IControl)
                            {
                                childControl = element as uDPI.UI.IControl;
                            }
                            else if (element is System.Windows.Controls.ScrollViewer)
                            {
                                System.Windows.Controls.ScrollViewer scrollWrapper = element as System.Windows.Controls.ScrollViewer;
                                if (scrollWrapper != null)
                                {
                                    childControl = scrollWrapper.Content as uDPI.UI.IControl;
                                }
                            }

                            if (childControl != null)
                            {
                                childControl.Dispose();
                            }
                        }
                    }
                }
                this.Device = null;
                this.Controller = null; 
                this.Definition = null;
            }
        }
        #endregion
    }
}
