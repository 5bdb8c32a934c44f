/*
 * Hosts one child control built from a method-page definition. The caller sets Definition, Device,
 * Controller and Logger, then calls Initialize. Initialize casts Definition to
 * MethodPageLayoutDefinition, and BuildLayout asks the device's control factory to create a
 * control for the first entry of the view's children; that control becomes Content. Every failed
 * check logs an error to file and returns, leaving Content unchanged. Enabled and Visible push
 * their values onto the WPF element from any thread and raise PropertyChanged, and Dispose passes
 * disposal on to the hosted child.
 */
using System.Linq;

namespace DeviceSDD58Series.Controls
{                                                           
    public class MethodPageLayout : System.Windows.Controls.ContentControl, uDPI.UI.IControl, System.IDisposable
    {                                                                         
        public uDPI.Common.ControlDefinition Definition { get; set; }
        public uDPI.UI.IWidgetController Controller { get; set; }
        public uDPI.Device.IClientDevice Device { get; set; }
        public uDPI.Log.ILogger Logger { get; set; }
        /// <summary>
        /// Backing field for Enabled. It starts false, and writing it directly skips both the
        /// IsEnabled update and the change notification.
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

                // From a non-UI thread the update goes through a blocking Invoke at
                // ApplicationIdle priority. The setter waits until the dispatcher is idle, so
                // IsEnabled is set before PropertyChanged is raised below. The lambda reads
                // _enabled when it runs, so it applies the latest stored value.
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
                        // Unlike the Enabled setter, this lambda captures the value passed to this
                        // call. False maps to Collapsed, which takes the control out of layout
                        // rather than leaving an empty space as Hidden would.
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
        /// Handlers are kept in this protected field through explicit add and remove accessors, so
        /// derived code can invoke it directly. OnPropertyChanged raises it synchronously on the
        /// thread that ran the setter.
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
            // Logger is dereferenced on every failure path without a check, so it has to be set
            // before Initialize is called.
            if (this.Definition == null)
            {
                this.Logger.Error(nameof(MethodPageLayout) + "::" + nameof(Initialize) + ": " + "Failed to Initialize MethodPage Layout. " + nameof(this.Definition) + " is null", uDPI.Log.LogType.FILE);
                return;
            }
            MethodPageLayoutDefinition layout = this.Definition as MethodPageLayoutDefinition;
            if (layout == null)
            {
                this.Logger.Error(nameof(MethodPageLayout) + "::" + nameof(Initialize) + ": " + "Failed to Initialize MethodPage Layout. Unable to typecast " + nameof(this.Definition) + " to MethodPageDefinition", uDPI.Log.LogType.FILE);
                return;
            }

            this.BuildLayout(layout);
        }
        void BuildLayout(MethodPageLayoutDefinition layout)
        {
            if (layout == null)
            {
                this.Logger.Error(nameof(MethodPageLayout) + "::" + nameof(BuildLayout) + ": " + "Failed to build MethodPage Layout. Layout Definition is null", uDPI.Log.LogType.FILE);
                return;
            }
            // layout.Children, layout.View and View.Children must all be non-null before any
            // control is built.
            if (layout.Children == null || layout.View == null || layout.View.Children == null)
            {
                this.Logger.Error(nameof(MethodPageLayout) + "::" + nameof(BuildLayout) + ": " + "Failed to build MethodPage Layout. Children control definition is null ", uDPI.Log.LogType.FILE);
                return;
            }
            // Only the first view child is used, and it must be a LayoutDefinition. An empty list
            // or any other type yields null and ends the build here. For example, a view with two
            // layout children displays only the first.
            uDPI.Common.LayoutDefinition childControlDefinition = layout.View.Children.FirstOrDefault() as uDPI.Common.LayoutDefinition;

            if (childControlDefinition == null)
            {
                this.Logger.Error(nameof(MethodPageLayout) + "::" + nameof(BuildLayout) + ": " + "Failed to build MethodPage Layout. Children control definition is null ", uDPI.Log.LogType.FILE);
                return;
            }

            if (this.Device == null || this.Device.ControlFactory == null || this.Controller == null)
            {
                this.Logger.Error(nameof(MethodPageLayout) + "::" + nameof(BuildLayout) + ": " + "Failed to build MethodPage Layout. " + nameof(this.Device) + " or " + nameof(this.Device.ControlFactory) + " or " + nameof(this.Controller) + " object is null", uDPI.Log.LogType.FILE);
                return;
            }

            // The factory is handed the same Controller this layout holds, along with the child
            // definition.
            uDPI.UI.IControl ctrl = this.Device.ControlFactory.CreateControl(this.Controller, childControlDefinition);

            if (ctrl == null)
            {
                this.Logger.Error(nameof(MethodPageLayout) + "::" + nameof(BuildLayout) + ": " + "Failed to build MethodPage Layout. Failed to create control for the definition " + childControlDefinition.Name + " ", uDPI.Log.LogType.FILE);
                return;
            }
            // The factory result is stored as Content as it is, with no cast to UIElement; Dispose
            // later reads it back as an IControl.
            this.Content = ctrl;
        }

        #region IDisposable
        public void Dispose()
        {
            this.Dispose(true);
        }
        void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only a Content that implements IControl is disposed. Content itself is not
                // cleared, and Logger stays set after disposal.
                if (this.Content != null)
                {
                    uDPI.UI.IControl childControl = this.Content as uDPI.UI.IControl;
                    if (childControl != null)
                    {
                        childControl.Dispose();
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
