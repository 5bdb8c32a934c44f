/*
 * Hosts one method widget inside a titled popup for the SD-D58 device. The constructor stores the
 * device and logger, loads the icon from the device package and subscribes to language changes.
 * LaunchMethodWidget resolves a widget definition, has the device's control factory build the
 * widget, wires its finish event, shows it in popupContent, launches it and sets the title. When
 * the widget reports finish, the overlay raises CloseMethodOverlayClicked with the widget as
 * sender. Dispose undoes the event wiring, disposes a widget that has a controller, clears the
 * content and then forces a garbage collection.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using uDPI.Common;
using uDPI.Core;
using uDPI.Device;
using uDPI.Localization;
using uDPI.Log;
using uDPI.UI;

namespace DeviceSDD58Series.Controls
{
    /// <summary>
    /// Interaction logic for MethodOverlay.xaml
    /// </summary>
    public partial class MethodOverlay : UserControl, IDisposable
    {
        /// <summary>
        /// Backing delegate for CloseMethodOverlayClicked; it stays null while nobody subscribes,
        /// which OnMethodFinish checks before invoking.
        /// </summary>
        private CloseMethodOverlayEventHandler _CloseMethodOverlayClicked = null;
        private IClientDevice _Device = null;
        private ILogger _Logger = null;

        #region Public Variables
        public IDPIContainer Container { get; set; }
        #endregion

        #region Public Events
        public event CloseMethodOverlayEventHandler CloseMethodOverlayClicked
        {
            add { this._CloseMethodOverlayClicked += value; }
            remove { this._CloseMethodOverlayClicked -= value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// _Device and _Logger must be assigned before SetIcon, which reads both; the
        /// LanguageChanged subscription made here is removed in Dispose.
        /// </summary>
        public MethodOverlay(IClientDevice device, ILogger log)
        {
            this.InitializeComponent();

            this._Device = device;
            this._Logger = log;

            // A missing package or stream is only logged, leaving imgIcon without a source.
            SetIcon("SD-D58_NP.ico");

            this._Device.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(OnLanguageChanged);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// A culture change does nothing here; the title keeps the string resolved when SetTitle
        /// ran.
        /// </summary>
        private void OnLanguageChanged(string culture)
        {
        }

        protected void SetIcon(string fileName)
        {
            if (this._Device == null || this._Device.Package == null)
            {
                this._Logger.Error("MethodOverlay::SetIcon: Failed to initialize Icon. Invalid device Icon", LogType.FileOnly);
                return;
            }

            // The using block closes the stream even if BitmapFrame.Create throws.
            using (System.IO.Stream icoStream = this._Device.Package.GetFileStream(fileName))
            {
                if (icoStream != null)
                {
                    // BitmapFrame.Create reads the stream now, as it caches on load, so the stream
                    // can be closed when the using block ends.
                    this.imgIcon.Source = BitmapFrame.Create(icoStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    icoStream.Close();
                }
                else
                {
                    this._Logger.Error(string.Format("OverlayPopup::GetImageSource:" +
                        "Failed to load Image Source. Unable to get stream object for the resource {0}", fileName), LogType.FileOnly);
                }
            }
        }

        public void LaunchMethodWidget(string widgetName, string mode)
        {
            if (this._Device == null || this._Device.ResourceProvider == null || this._Device.UIConfiguration == null || this._Device.ControlFactory == null)
            {
                this._Logger.Error(string.Format("MethodOverlayWidget :: LaunchMethodWidget : Failed to launch method widget for {0}. Device or Configuration is Null", widgetName), LogType.FileOnly);
                return;
            }

            MethodWidgetDefinition widgetDef = this._Device.UIConfiguration.GetWidgetDefinition(widgetName) as MethodWidgetDefinition;
            if (widgetDef == null)
            {
                this._Logger.Error("MethodOverlayWidget :: LaunchMethodWidget : Failed to create MethodWidgetDefinition.", LogType.FileOnly);
                return;
            }

            // Only the exact, case-sensitive string "Online" selects online mode; "online", null
            // or any other value gives Offline.
            OperationMode opsMode = mode == "Online" ? OperationMode.Online : OperationMode.Offline;
            // The as-cast turns a factory result of another type into null, which is then logged
            // like a failed creation.
            MethodWidget widget = this._Device.ControlFactory.CreateWidget(this._Device, widgetDef, opsMode) as MethodWidget;
            if (widget == null)
            {
                this._Logger.Error("MethodOverlayWidget :: LaunchMethodWidget : Failed to create method widget.", LogType.FileOnly);
                return;
            }

            // This handler is removed again in Dispose.
            widget.FinishMethodClicked += new OverlayFinishMethodEventHandler(this.OnMethodFinish);
            widget.Logger = this._Logger;
            widget.WidgetName = widgetName;
            widget.EnableCloseWidget = true;
            // The widget is placed in popupContent, where Dispose later looks for it.
            this.popupContent.Content = widget;
            widget.Launch();

            // The definition's label is treated as a resource key.
            this.SetTitle(widgetDef.Label);
        }

        /// <summary>
        /// Falls back to the raw text when no resource provider exists.
        /// </summary>
        private void SetTitle(string title)
        {
            if (this._Device != null && this._Device.ResourceProvider != null)
                this.txtTitle.Text = this._Device.ResourceProvider.GetString(title);
            else
                this.txtTitle.Text = title;
        }

        /// <summary>
        /// currentPage is not used; subscribers receive the finishing widget as sender.
        /// </summary>
        private void OnMethodFinish(object sender, IMethodPage currentPage)
        {
            if (this._CloseMethodOverlayClicked != null)
                this._CloseMethodOverlayClicked(sender);
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Runs the managed cleanup, then requests a full collection, which blocks the caller while
        /// it runs.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.Collect();
            GC.WaitForFullGCComplete();
        }

        private void Dispose(bool disposing)
        {
            if (!disposing) return;

            // Content that is not a MethodWidget is skipped here and only cleared at the end.
            if (this.popupContent.Content is MethodWidget)
            {
                MethodWidget widget = this.popupContent.Content as MethodWidget;
                if (widget != null)
                {
                    // A new delegate with the same target and method compares equal, so this
                    // removes the subscription added in LaunchMethodWidget.
                    widget.FinishMethodClicked -= new OverlayFinishMethodEventHandler(this.OnMethodFinish);
                    // A widget without a Controller is detached but not disposed.
                    if (widget.Controller != null)
                    {
                        widget.Dispose();
                        widget = null;
                    }
                }
            }

            if (this._Device != null && this._Device.ResourceProvider != null)
                this._Device.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(OnLanguageChanged);

            // Clearing the content last releases the overlay's reference to the widget.
            if (this.popupContent != null) this.popupContent.Content = null;
        }
        #endregion
    }
}
