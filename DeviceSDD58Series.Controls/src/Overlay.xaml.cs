using System;
using System.Windows;
using System.Windows.Controls;
using uDPI.Common;
using uDPI.Device;
using uDPI.Log;

namespace DeviceSDD58Series.Controls
{
    /// <summary>
    /// The popup that the frame asks for: the widgets of a widget set as tabs, with Apply, Apply
    /// All and Close. Its view model (the DataContext) is a PopupViewModel, which gives the labels,
    /// title, icon and button states and closes it through CloseWindow.
    /// </summary>
    public partial class Overlay : UserControl, IDisposable
    {
        private CloseOverlayEventHandler _CloseOverlayClicked = null;
        private IClientDevice _Device = null;
        private ILogger _Logger = null;
        private PopupViewModel _ViewModel = null;

        public event CloseOverlayEventHandler CloseOverlayClicked
        {
            add { this._CloseOverlayClicked += value; }
            remove { this._CloseOverlayClicked -= value; }
        }

        /// <summary>
        /// The tab control widget that shows the popup's widgets.
        /// </summary>
        public TabControlWidget SelectedLauncher
        {
            get { return this._ViewModel.Content as TabControlWidget; }
        }

        public Overlay(IClientDevice device, ILogger log)
        {
            this.InitializeComponent();

            this._Device = device;
            this._Logger = log;
            this._ViewModel = new PopupViewModel();
            this._ViewModel._device = device;
            this._ViewModel._log = log;
            this._ViewModel.CloseWindow += this.OnCloseWindow;
        }

        /// <summary>
        /// Has the view model build the widgets of the widget set named popupName, and shows them.
        /// Only the exact text "Online" runs them online.
        /// </summary>
        public void Launch(string popupName, string mode)
        {
            this._ViewModel._mode = mode == "Online" ? OperationMode.Online : OperationMode.Offline;
            this._ViewModel.Launch(popupName);
            this.DataContext = this._ViewModel;
        }

        private void OnApply(object sender, RoutedEventArgs e)
        {
            this._ViewModel.OnApply();
        }

        private void OnApplyAll(object sender, RoutedEventArgs e)
        {
            this._ViewModel.OnApplyAll();
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            this._ViewModel.OnCancel();
        }

        private void OnCloseWindow()
        {
            if (this._CloseOverlayClicked != null)
                this._CloseOverlayClicked(this);
        }

        public void Dispose()
        {
            this._ViewModel.CloseWindow -= this.OnCloseWindow;
            this.DataContext = null;
            this._ViewModel.DisposeTabControlWidget();
            this._ViewModel.Dispose();
            this._Device = null;
        }
    }
}
