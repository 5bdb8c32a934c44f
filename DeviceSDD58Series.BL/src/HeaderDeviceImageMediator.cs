/*
 * Chooses which of four header images to show from the model the device reports. Building the
 * mediator activates its widget controller when one is given. The activation callback then starts
 * an online asynchronous read of Model_data, and the completion delegate maps the returned model
 * string to one visible image control. Each failure along the way is logged and ends the update
 * before any visibility is changed: a missing controller, a null response, a missing or empty
 * model value, or a missing control.
 */
using System;
using uDPI.DataTypes;
using uDPI.Delegates;
using uDPI.Common;
using uDPI.UI;
using uDPI.Log;
using uDPI.UI.Mediators;

namespace DeviceSDD58Series.BL
{
    internal class HeaderDeviceImageMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// The logger is also kept in _Log so the null-controller error below can be written.
        /// Without a controller, Activate is not called.
        /// </summary>
        public HeaderDeviceImageMediator(string name, IWidgetController widgetController, ILogger logger) : base(name, widgetController, logger)
        {
            _Log = logger;
            if (_WidgetController == null)
            {
                _Log.Error("HeaderDeviceImageMediator ::_WidgetController is Null", LogType.SystemLog);
                return;
            }
            _WidgetController.Activate();
        }

        /// <summary>
        /// Activation of the widget triggers a fresh read of the model, so the header image follows
        /// the device's current model.
        /// </summary>
        public override void OnWidgetActivate()
        {
            UpdateDTMHeaderImage();
        }

        /// <summary>
        /// Function to Update DTM Header Image based on device Model/Name value
        /// </summary>
        private void UpdateDTMHeaderImage()
        {
            DpiList<ReadSpecifier> readSpecifiers = new DpiList<ReadSpecifier>();
            readSpecifiers.Add(new ReadSpecifier("Model_data"));

            if (_WidgetController == null)
            {
                _Log.Error("HeaderDeviceImageMediator :: UpdateDTMHeaderImage : _WidgetController is Null", LogType.SystemLog);
                return;
            }

            // The read is requested in Online mode and its result is handled in the delegate. That
            // delegate may run after this method has returned, so callers cannot rely on the
            // images being updated when it returns.
            _WidgetController.ReadAsync(new OperationContext { OperationMode = OperationMode.Online }, readSpecifiers, delegate (DpiList<ReadResult> readResponse)
            {
                // 'readResponse' is null when UI do not provide communication DLL or 'getReadValueResponse' callback method is not called
                if (readResponse == null)
                {
                    _Log.Error("HeaderDeviceImageMediator :: UpdateDTMHeaderImage : readResponse is null", LogType.SystemLog);
                    return;
                }
                // Takes the result whose Name matches the requested key. A missing entry or a null
                // value stops the update.
                var deviceModelResult = readResponse.Find(R => R.Name.Equals("Model_data"));
                if (deviceModelResult == null || deviceModelResult.GetValue() == null)
                {
                    _Log.Error("HeaderDeviceImageMediator :: UpdateDTMHeaderImage : Model_data or Model_data value is null.", LogType.SystemLog);
                    return;
                }
                // The model is compared in its string form, so ToString must give the exact model
                // text.
                var deviceModelType = deviceModelResult.GetValue().ToString();
                if (string.IsNullOrEmpty(deviceModelType))
                {
                    _Log.Error("HeaderDeviceImageMediator :: UpdateDTMHeaderImage : deviceModelType is null.", LogType.SystemLog);
                    return;
                }

                IControl sdLayout = _WidgetController.GetControl("SDImage");
                IControl npLayout = _WidgetController.GetControl("NPImage");
                IControl spLayout = _WidgetController.GetControl("SPImage");
                IControl ghLayout = _WidgetController.GetControl("GHImage");
                // All four controls must exist. If any is missing, nothing is shown or hidden, so
                // the old image stays.
                if (sdLayout == null || npLayout == null || spLayout == null || ghLayout == null)
                {
                    _Log.Error("HeaderDeviceImageMediator :: UpdateDTMHeaderImage : dcLayout or dcNPLayout or dcSPLayout or dcGHLayout is null.", LogType.SystemLog);
                    return;
                }
                //Hide all SD layout images
                npLayout.Visible = false;
                spLayout.Visible = false;
                ghLayout.Visible = false;
                // SDImage is not hidden beforehand, so each non-SD branch turns it off itself. The
                // string match is exact and case-sensitive. For example, "SD-D58(NP)" shows only
                // NPImage. "SD-D58(GH)", "sd-d58" or any other text falls to default and shows
                // only GHImage.
                switch (deviceModelType)
                {
                    case SwitchDeviceModel.SDModel:
                        //Show sd layout image
                        sdLayout.Visible = true;
                        break;
                    case SwitchDeviceModel.NPModel:
                        //Show np layout image
                        npLayout.Visible = true;
                        sdLayout.Visible = false;
                        break;
                    case SwitchDeviceModel.SPModel:
                        //Show sp layout image
                        spLayout.Visible = true;
                        sdLayout.Visible = false;
                        break;
                    default:
                        //Show sdgh layout image
                        ghLayout.Visible = true;
                        sdLayout.Visible = false;
                        break;
                }
            });
        }
    }
}
