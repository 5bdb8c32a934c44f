/*
 * Hosts a device's WPF settings view inside a Windows Forms COM control that the frame drives.
 * Init must run first: it builds the UIDeviceModel and logger from the DTM's UI connector, asks
 * the connector for the menu and operation mode, deserializes DtmInfo, then blocks until the model
 * has loaded the view into the panel through a DTMUIElementHost. The view's Close event routes to
 * OnClose, which asks the frame container to close this control. PrepareToRelease unloads the view
 * and reports the release; Dispose then drops the held references.
 */
#region Using directives

using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows;
using DeviceSDD58Series.UI;
using DeviceSDD58Series.Controls;
using System.Windows.Forms.Integration;
using uDPI.Log;
using uDTM.Core;
using uDPI.Util;
using uDTMBase.Common;

using Jigfdt.Fdt100;
using uDPI.Common;
using uDTM.Common;

#endregion

namespace DeviceSDD58Series.UI
{
    /// <summary>
    /// This class specify the container that is able to view the appliction's application user interface.
    /// So that the appipcation's user interface will appear within the frame application hosted area.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("TalvoTix-DeviceSDD58Series.UI.V10")]
    [GuidAttribute("fef494e4-8516-4ec0-9363-894ff50dbc20")]
    public partial class DeviceSDD58ActivexControl : UserControl, IDtmActiveXControl
    {
        #region Variable Declaration
        /// <summary>
        /// Wraps the WPF view so it can sit in the Windows Forms panel; it stays null until the
        /// load callback runs.
        /// </summary>
        DTMUIElementHost _ElementHost = null;
        #endregion

        #region Private Members
        protected IDeviceUIView _View;
        /// <summary>
        /// Kept from Init so OnClose and PrepareToRelease address the same invocation in the frame.
        /// </summary>
        private string _InvokeID;
        /// <summary>
        /// Reference object of DTM connector.
        /// </summary>
        private IUDtmUIConnector _DtmUIConnector;
        /// <summary>
        /// Reference object of logger interface.
        /// </summary>
        protected ILogger _Log;
        /// <summary>
        /// Reference object of Dtm Info class.
        /// </summary>
        private DtmInfo _DtmInfo;
        /// <summary>
        /// Reference object of IFdtContainer.
        /// </summary>
        private IFdtContainer _FdtContainer;
        /// <summary>
        /// Reference object of UI model.
        /// </summary>
        private UIDeviceModel _UIDeviceModel;
        /// <summary>
        /// Determines the mode of operation.
        /// </summary>
        private OperationMode _OperationMode;
        #endregion

        #region Public Interface

        public DeviceSDD58ActivexControl()
        {
            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// Internal method to initialises the Activex Control
        /// </summary>
        /// <returns></returns>
        public bool Init(string invokeId, string functionCall, global::Jigfdt.Fdt100.IDtm dtm)
        {
            bool returnCode = false;
            // The as-cast yields null for a DTM without IUDtmUIConnector, yet the model and logger
            // are built from it before the checks below.
            _DtmUIConnector = dtm as IUDtmUIConnector;
            //Initialize the uDpi logger.
            _InvokeID = invokeId;
            _UIDeviceModel = new UIDeviceModel(_DtmUIConnector);
            // Init fails early without a logger, since every later error path writes through _Log.
            _Log = _UIDeviceModel.InitializeLogger();
            if (_Log == null)
            {
                return returnCode;
            }
            if (dtm == null)
            {
                return returnCode;
            }
            if (!(dtm is IUDtmUIConnector))
            {
                return returnCode;
            }

            global::uDTM.Core.IUDtmBOConnector dtmBOConnector = _UIDeviceModel.GetDtmBOConnector();

            // Passed by ref: the connector may overwrite this starting mode, and the returned
            // value becomes the operation mode.
            int iMode = 2;
            string resultOfRequest = _DtmUIConnector.OnActiveXInit(invokeId, functionCall,
                                                                  dtmBOConnector, ref _FdtContainer, ref iMode);
            // A null or empty result means no menu is available, so nothing is loaded and Init
            // fails.
            if (string.IsNullOrEmpty(resultOfRequest))
            {
                _Log.Error("DeviceSDD58ActivexControl::Init:Menu not available", LogType.FILE);
                return false;
            }
            //Mention initial operating mode has been over-ridden
            _OperationMode = (OperationMode)Enum.Parse(typeof(OperationMode), iMode.ToString());

            //Set the Dtminfo     
            string dtmInfo = _DtmUIConnector.GetDtmInfo();
            if (dtmInfo == null)
            {
                _Log.Error("DeviceSDD58ActivexControl::Init:DtmInfo is null", LogType.FILE);
                return false;
            }
            // The connector returns DtmInfo as serialized text, which is rebuilt here for the
            // model's load request.
            _DtmInfo = Serializer<DtmInfo>.Deserialize(dtmInfo);
            ///Initialize the UI device model.
            _UIDeviceModel.OperationMode =  _OperationMode;
            // The callback receives the loaded view; a null view leaves the panel empty and _View
            // unset.
            IAsyncResult asyncResult = _UIDeviceModel.BeginLoadDeviceUI(
                invokeId,
                _DtmInfo,
                resultOfRequest, 
                (view) => 
                {
                    if (view == null)
                    {
                        return;
                    }

                    this._View = view;                    
                    _ElementHost = new DTMUIElementHost();
                    _ElementHost.Child = this._View as FrameworkElement;
                    _ElementHost.Dock = DockStyle.Fill;
                    
                    this.panel.Controls.Add(_ElementHost);
                    // Subscribing here means close requests from the view reach the frame only
                    // after a successful load.
                    _View.Close += OnClose;
                },
                delegate(IAsyncResult callback) { return; }
                , null);
            // Blocks the calling thread until loading finishes, so Init returns with the view
            // already in place.
            asyncResult.AsyncWaitHandle.WaitOne();
            returnCode = _UIDeviceModel.EndLoadDeviceUI(asyncResult);
                                
            return returnCode;
        }

        /// <summary>
        /// Method invoked to unload the UI interface.
        /// </summary>
        /// <returns></returns>
        public bool PrepareToRelease()
        {            
            // Only a view that Init actually hosted is asked to prepare for release.
            if (_ElementHost != null && _ElementHost.Child != null)
            {
                IDeviceUIView hostedView = _ElementHost.Child as IDeviceUIView;
                if (hostedView != null)
                {
                    hostedView.PrepareToRelease();
                }
            }             

            IAsyncResult asyncUnloadResult = _UIDeviceModel.BeginUnloadDeviceUI(Guid.NewGuid(),
                                                                  delegate(IAsyncResult response) { return; }
                                                                , null);
            asyncUnloadResult.AsyncWaitHandle.WaitOne();
            bool returnCode = _UIDeviceModel.EndUnloadDeviceUI(asyncUnloadResult);
            // The connector hears of the release only when the model reports a successful unload,
            // and the caller gets that same result.
            if(returnCode)
            _DtmUIConnector.OnActiveXRelease(_InvokeID);
            return returnCode;
        }
                
        /// <summary>
        /// Runs base disposal first, then disposes the view and model and clears references held by
        /// the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            //Dispose managed and unmanaged resources
            base.Dispose(disposing);
            if (disposing)
            {
                _ElementHost = null;

                // The view is disposed through its IDisposable interface before the reference is
                // cleared.
                if (_View != null)
                {
                    _View.Dispose();
                    _View = null;
                }
                _Log = null;
                _DtmUIConnector = null;                

                if (_UIDeviceModel != null)
                {
                    _UIDeviceModel.Dispose();
                    _UIDeviceModel = null;
                }
            }
        }

        /// <summary>
        /// Handles the view's Close event by asking the frame container, obtained by ref in Init,
        /// to close this control under its invoke ID.
        /// </summary>
        private void OnClose()
        {
            if (_FdtContainer == null)
            {
                _Log.Error(string.Format("DeviceSDD58ActivexControl::OnActivexClose:Frame Container pointer is Null.Unable to release the ActivexControl {0}", _InvokeID),
                                         LogType.FILE);
                return;
            }
            IFdtActiveX fdtActiveX = (_FdtContainer as IFdtActiveX);
            if (fdtActiveX == null)
            {
                _Log.Error(("DeviceSDD58ActivexControl::OnActivexClose : IFdtActiveX is NULL. Not able to close the ActiveX control."), LogType.FILE);
                return;
            }
            // A refusal by the frame is only logged and the control stays open.
            if (!fdtActiveX.CloseActiveXControlRequest(_InvokeID))
            {
                _Log.Error(string.Format("DeviceSDD58ActivexControl::OnActivexClose: Frame container rejecting CloseActiveXControlRequest for the invoke ID: {0}", _InvokeID), LogType.FILE);
            }
        }
    }
}
