/*
 * The UI side of the DTM: made by the ActiveX control with the DTM's UI connector. It makes the
 * logger, the BO connector that the DTM notifies, and the client device whose frame UI reaches the
 * DTM through the connector; it loads the view for the menu the DTM answered and passes the DTM's
 * notifications on to that view. The view is held as IDeviceUIView and made in a method of its own.
 */
using System;
using System.Globalization;
using DeviceSDD58Series.Controls;
using uDPI.Common;
using uDPI.Device;
using uDPI.Localization;
using uDPI.Log;
using uDTM.Common.JobManager;
using uDTM.Core;
using uDTMBase.Common;

namespace DeviceSDD58Series.UI
{
    public class UIDeviceModel : IDisposable
    {
        /// <summary>The menu the DTM answers for its about function.</summary>
        public const string AboutMenu = "About";

        private IUDtmUIConnector _DtmUIConnector;
        private ILogger _Log;
        private ClientDevice _Device;
        private IDeviceUIView _View;

        public UIDeviceModel(IUDtmUIConnector dtmUIConnector)
        {
            _DtmUIConnector = dtmUIConnector;
        }

        public OperationMode OperationMode { get; set; }

        /// <summary>The device that the views show; it reaches the DTM through the frame UI.</summary>
        public IClientDevice Device { get { return _Device; } }

        public ILogger InitializeLogger()
        {
            _Log = new Logger();
            var dtm = _DtmUIConnector as DtmBase;
            if (dtm != null)
                _Device = new ClientDevice(dtm.Package.Folder, dtm.ServerDevice.DeviceDefinition.Name, new DeviceSDD58FrameUi(_DtmUIConnector, _Log), _Log);
            return _Log;
        }

        public IUDtmBOConnector GetDtmBOConnector()
        {
            return new DeviceSDD58BOConnector(this);
        }

        public IAsyncResult BeginLoadDeviceUI(string invokeId, DtmInfo dtmInfo, string menu, Action<IDeviceUIView> viewLoaded, AsyncCallback callback, object state)
        {
            var operation = new AsyncOperation<bool>(callback, state);
            _View = CreateView(menu);
            bool loaded = _View.Initialize(menu);
            // A view loaded while the DTM is offline is taken offline, as when the DTM goes offline later.
            if (OperationMode == OperationMode.Offline)
                _View.OnOnlineStateChanged(false);
            viewLoaded(_View);
            operation.Complete(loaded);
            return operation;
        }

        private IDeviceUIView CreateView(string menu)
        {
            if (menu == AboutMenu)
                return new AboutView(_Device, _Log);
            return new DeviceUIView(_Device, _Log);
        }

        public bool EndLoadDeviceUI(IAsyncResult asyncResult)
        {
            asyncResult.AsyncWaitHandle.WaitOne();
            return ((AsyncOperation<bool>)asyncResult).Result;
        }

        public IAsyncResult BeginUnloadDeviceUI(Guid transactionId, AsyncCallback callback, object state)
        {
            var operation = new AsyncOperation<bool>(callback, state);
            Unload();
            operation.Complete(true);
            return operation;
        }

        public bool EndUnloadDeviceUI(IAsyncResult asyncResult)
        {
            asyncResult.AsyncWaitHandle.WaitOne();
            return ((AsyncOperation<bool>)asyncResult).Result;
        }

        public void OnlineStateChanged(bool isOnline)
        {
            OperationMode = isOnline ? OperationMode.Online : OperationMode.Offline;
            _View?.OnOnlineStateChanged(isOnline);
        }

        /// <summary>Relabels the views in the language of the given LCID; false for an unknown LCID.</summary>
        public bool LanguageChanged(int lcid)
        {
            CultureInfo culture;
            try { culture = new CultureInfo(lcid); }
            catch (CultureNotFoundException) {
                _Log.Error(string.Format("UIDeviceModel::LanguageChanged: unknown language {0}", lcid));
                return false;
            }
            (_Device.ResourceProvider as ResourceProvider).SetCulture(culture);
            return true;
        }

        /// <summary>A disconnected device takes the view offline.</summary>
        public bool OnDeviceDisconnect(bool isDisconnected)
        {
            if (isDisconnected)
                OnlineStateChanged(false);
            return isDisconnected;
        }

        /// <summary>After a finished upload the view shows the device's values again.</summary>
        public void OnUploadFinished(bool isFinished)
        {
            if (isFinished)
                _View?.Refresh();
        }

        private void Unload()
        {
            _View?.Dispose();
            _View = null;
            (_Device?.FrameUi as IDisposable)?.Dispose();
            _Device = null;
        }

        public void Dispose()
        {
            Unload();
            _DtmUIConnector = null;
        }
    }
}
