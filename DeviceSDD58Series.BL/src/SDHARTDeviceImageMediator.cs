/*
 * Shows the device image that matches the device model once a read on the widget has finished. The
 * post-read hook first checks the event arguments. Only when the widget is in Online mode does it
 * start an asynchronous online read of Model_data. The completion delegate then makes one of four
 * image controls visible and hides the rest. Null arguments, a missing controller, a null
 * response, a missing or empty model value and a missing control are each logged, and each ends
 * the update before any visibility changes.
 */
using System;
using uDPI.Log;
using uDPI.DataTypes;
using uDPI.UI;
using uDPI.UI.Mediators;
using uDPI.Delegates;
using uDPI.Common;

namespace DeviceSDD58Series.BL
{
    internal class SDHARTDeviceImageMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// This constructor only hands its arguments to the base. Unlike the header mediator, it
        /// does not call Activate on the controller.
        /// </summary>
        public SDHARTDeviceImageMediator(string name, IWidgetController widgetController, ILogger logger) : base(name, widgetController, logger)
        {
        }

        /// <summary>
        /// Function to handle the post-read-operation behaviour
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void OnPostReadAction(object source, ReadResultItemsEventArgs eventArgs)
        {
            // Both the arguments and their Response must be present. The response contents are not
            // examined here; they only serve as the trigger for re-reading the model.
            if (eventArgs == null || eventArgs.Response == null)
            {
                _Log.Error("SDHARTDeviceImageMediator :: OnPostReadAction : eventArgs or eventArgs.Response is Null.", LogType.SystemLog);
                return;
            }
            //Update widget image based on device model type
            if (_WidgetController.Widget.Mode == OperationMode.Online)
            {
                // In any other mode the image keeps whatever state it already had.
                UpdateDeviceImage();
            }
        }

        /// <summary>
        /// Function to Update Device Image based on device Model/Name value
        /// </summary>
        private void UpdateDeviceImage()
        {
            // This check comes before the read is built, so no read is requested without a
            // controller to carry it.
            if (_WidgetController == null)
            {
                _Log.Error("HeaderDeviceImageMediator :: UpdateDTMHeaderImage : _WidgetController is Null", LogType.SystemLog);
                return;
            }

            DpiList<ReadSpecifier> readSpecifiers = new DpiList<ReadSpecifier>();
            readSpecifiers.Add(new ReadSpecifier("Model_data"));

            // The delegate handles the result and may run after this method has returned. Any
            // visibility change therefore happens later than the post-read hook that started it.
            _WidgetController.ReadAsync(new OperationContext { OperationMode = OperationMode.Online }, readSpecifiers, delegate (DpiList<ReadResult> readResponse)
            {
                // 'readResponse' is null when UI do not provide communication DLL or 'getReadValueResponse' callback method is not called
                if (readResponse == null)
                {
                    _Log.Error("HeaderDeviceImageMediator :: UpdateDTMHeaderImage : readResponse is null", LogType.SystemLog);
                    return;
                }
                // Takes the result whose Name equals the requested key. A missing entry or a null
                // value stops the update without touching the images.
                var deviceModelResult = readResponse.Find(R => R.Name.Equals("Model_data"));
                if (deviceModelResult == null || deviceModelResult.GetValue() == null)
                {
                    _Log.Error("HeaderDeviceImageMediator :: UpdateDTMHeaderImage : Model_data or Model_data value is null.", LogType.SystemLog);
                    return;
                }
                // The model is compared in its string form, so ToString must yield exactly one of
                // the model texts for a specific image to be chosen.
                var deviceModelType = deviceModelResult.GetValue().ToString();
                if (string.IsNullOrEmpty(deviceModelType))
                {
                    _Log.Error("HeaderDeviceImageMediator :: UpdateDTMHeaderImage : deviceModelType is null.", LogType.SystemLog);
                    return;
                }

                // These control names differ from those of the header mediator. All four must
                // exist, or nothing is changed and the old image stays on screen.
                IControl sdLayout = _WidgetController.GetControl("SDAC");
                IControl npLayout = _WidgetController.GetControl("SDNP");
                IControl spLayout = _WidgetController.GetControl("SDSP");
                IControl ghLayout = _WidgetController.GetControl("SDGH");
                if (sdLayout == null || npLayout == null || spLayout == null || ghLayout == null)
                {
                    _Log.Error("HeaderDeviceImageMediator :: UpdateDTMHeaderImage : sddcLayout or sdnpLayout or sdspLayout or sdghLayout is null.", LogType.SystemLog);
                    return;
                }
                //Hide all SD layout images
                npLayout.Visible = false;
                spLayout.Visible = false;
                ghLayout.Visible = false;
                // SDAC is not hidden before this point, so each non-SD branch turns it off itself.
                // Matching is exact and case-sensitive. For example, "SD-D58(SP)" shows only SDSP.
                // "SD-D58(GH)", an unlisted model or a differently cased "sd-d58" reaches default
                // and shows only SDGH.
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
