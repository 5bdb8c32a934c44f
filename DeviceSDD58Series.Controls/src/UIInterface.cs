using System;
using System.Windows.Controls;
using uDPI.Device;
using uDPI.UI;
using uDPI.Delegates;

namespace DeviceSDD58Series.Controls
{
    /// <summary>
    /// Represents the information required in a overlay finish delegate.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="currentPage">The current page.</param>
    public delegate void OverlayFinishMethodEventHandler(object sender, IMethodPage currentPage);

    /// <summary>
    /// Represents the method that handles the delegate that tells that close overlay have been clicked.
    /// </summary>
    /// <param name="sender"></param>
    public delegate void CloseOverlayEventHandler(object sender);

    /// <summary>
    /// Represents the method that handles the delegate that tells that close overlay have been clicked.
    /// </summary>
    /// <param name="sender"></param>
    public delegate void CloseMethodOverlayEventHandler(object sender);

    /// <summary>
    /// Interface for Device Ui view.
    /// </summary>
    public interface IDeviceUIView : IDisposable
    {  
        /// <summary>
        /// This method is used by host for loading the UI
        /// </summary>
        bool Initialize(string menuName);

        /// <summary>
        /// occurs when device online state changes to Online or Offline.
        /// </summary>
        void OnOnlineStateChanged(bool state);                   

        /// <summary>
        /// To refresh the device
        /// </summary>
        void Refresh();

        /// <summary>
        /// To prepare the device UI prior to releasing it(if the data is dirty human presense method is called)         
        /// </summary>
        /// <returns></returns>
        bool PrepareToRelease();

        /// <summary>
        /// Occurs when To notify the view to close()
        /// </summary>
        event CloseEventDelegate Close;
    }

    /// <summary>
    /// To launch the widget
    /// </summary>
    public interface IWidgetLauncher : IDisposable
    {
        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        /// <value>
        /// The device.
        /// </value>
        IClientDevice Device { get; set; }

        /// <summary>
        /// Launches the specified widget name.
        /// </summary>
        /// <param name="widgetName">The widget name.</param>
        /// <param name="mode">The mode.</param>
        void Launch(string widgetName, string mode);
        /// <summary>
        /// Removes the specified widget name.
        /// </summary>
        /// <param name="widgetName">The widget name.</param>
        void Remove(string widgetName);

        /// <summary>
        /// Removes all.
        /// </summary>
        void RemoveAll();
    }
    #region
   

    /// <summary>
    /// Represents the information that close delegate is called.
    /// </summary>
    public delegate void CloseEventDelegate();

    /// <summary>
    /// Represents information about the selection change events.
    /// </summary>
    /// <param name="sender">Indicates the sender.</param>
    /// <param name="e">Defines an event argument for the selection event.</param>
    public delegate void SelectionChangedDelegate(object sender, SelectionChangedEventArgs e);

    #endregion
}
