/*
 * Fills two text blocks from the device's resource strings and sets a fixed product picture from a
 * pack URI inside the UI assembly. The constructor only stores the device and logger, so
 * Initialize must be called before the labels and image show anything. Clicking the OK button
 * raises Close for whoever subscribed, and Dispose drops the image.
 */
using System;


using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using uDPI.Log;
using uDPI.Device;

using DeviceSDD58Series.Controls;

namespace DeviceSDD58Series.UI
{
    public partial class AboutView : UserControl, IDisposable, IDeviceUIView
    {
        private ILogger _Log;
        private IClientDevice _Device;

        /// <summary>
        /// Backing delegate for Close; it stays null until a handler subscribes.
        /// </summary>
        private CloseEventDelegate _OnClose;
        public event CloseEventDelegate Close {
            add
            {
                _OnClose += value;
            }
            remove
            {
                _OnClose -= value;
            }
        }

        private System.String _InvokeId = System.String.Empty;

		public AboutView(IClientDevice device, ILogger log)
        {
            InitializeComponent();

            _Log = log;
            _Device = device;
        }

        /// <summary>
        /// Returns ApplyLabel's result, and the image is set whatever that result is.
        /// </summary>
        public bool Initialize(string menuName)
        {
			bool retValue = false;

            // タイトルの表示設定
            retValue = this.ApplyLabel();

            // DevicePathと機器の種類の取得
            this.GetDeviceTag();

            if (!retValue)
            {
                _Log.Error(System.String.Format("AboutView::Initialize: Failed to initialize About View, failed to get string for {0} and {1}",
                    "res_DeviceName", "res_Version"),
                    LogType.ForTest);

                return retValue;
            }

            return retValue;
        }

		/// <summary>
		/// 機器型式の取得
		/// </summary>
		private void GetDeviceTag()
		{
            this.image.Source = new BitmapImage(new Uri("pack://application:,,,/DeviceSDD58Series.UI;component/UI/SD-D58_NP.png"));
            // The image is aligned bottom-left, so this shifts it 23 units right and pulls its top
            // 20 units upward.
            this.image.Margin = new Thickness(23, -20, 0, 0);
		}

        /// <summary>
        /// Only an exact, case-sensitive match of the definition name picks the AC text; any other
        /// name, including a differently written AC name, gets the DC text. Both branches read the
        /// same version key.
        /// </summary>
        private bool ApplyLabel()
        {
            bool retValue = false;

			// Aboutにの表示内容の判定
			if (_Device.DeviceDefinition.Name == "SD-D58-AC HART DTM")
			{
				this.deviceName.Text = _Device.ResourceProvider.GetString("res_ACDeviceName");
				this.version.Text = _Device.ResourceProvider.GetString("res_Version");

				retValue = true;
            }
			else
			{
				this.deviceName.Text = _Device.ResourceProvider.GetString("res_DCDeviceName");
				this.version.Text = _Device.ResourceProvider.GetString("res_Version");

				retValue = true;
            }

            return retValue;
        }
        
        #region IDeviceUIView メンバ

		public void OnOnlineStateChanged(bool state)
		{
		}

		public void Refresh()
		{
		}

		public bool PrepareToRelease()
		{
            return true;
		}
		#endregion

        #region IDisposable メンバ

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only a call with true clears the image source and the image field.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.image != null)
                {
                    if (this.image.Source != null)
                    {
                        this.image.Source = null;
                    }
                    this.image = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Wired to the OK button's Click; with no subscriber the click does nothing.
        /// </summary>
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            if (_OnClose != null)
            {
                _OnClose();
            }
        }
    }
}
