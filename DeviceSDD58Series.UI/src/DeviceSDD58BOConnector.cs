/*
 * Receives event notifications as an event type plus a string argument, and forwards them to the
 * UI device model. Each handled event parses its argument into a bool or an int and calls one
 * model method. An argument that does not parse is ignored, and so is an event type that is not
 * listed.
 */
using uDPI.DataTypes;
using uDTM.Core;
using uDTM.DataTypes;

namespace DeviceSDD58Series.UI
{
    public class DeviceSDD58BOConnector : IUDtmBOConnector
    {
        #region Private Fields

        /// <summary>
        /// This is the model that every forwarded event is applied to; it is set once in the
        /// constructor and never replaced.
        /// </summary>
        private readonly UIDeviceModel _UIDeviceModel;

        #endregion

        #region Constructors

        /// <summary>
        /// parameterized constructor
        /// </summary>
        /// <param name="uIDeviceModel">uIDeviceModel</param>
        public DeviceSDD58BOConnector(UIDeviceModel uIDeviceModel)
        {
            _UIDeviceModel = uIDeviceModel;
        }

        #endregion

        /// <summary>
        /// Notification received from BL on any BL or Device events
        /// </summary>
        /// <param name="eventType">EventTypes</param>
        /// <param name="eventArg">string object</param>
        public bool NotifyDtmEvent(EventTypes eventType, string eventArg)
        {
            // The method returns false unless a model call that reports a result ran; the
            // online-state and upload cases never set it.
            bool returnStatus = false;
            switch (eventType)
            {
                case EventTypes.OnlineStateChanged:
                    bool isOnline = false;
                    // bool.TryParse accepts only "true" or "false", ignoring case and surrounding
                    // whitespace, so a value such as "1" leaves the model untouched.
                    if (bool.TryParse(eventArg, out isOnline))
                    {
                        _UIDeviceModel.OnlineStateChanged(isOnline);
                    }

                    break;
                case EventTypes.OnLanguageChanged:
                    int languageId = 1033;
                    // TryParse overwrites the 1033 start value, but the model is called only when
                    // parsing succeeds. For example, "1031" passes 1031, while "de" makes no call
                    // and returns false.
                    if (int.TryParse(eventArg, out languageId))
                    {
                        returnStatus = _UIDeviceModel.LanguageChanged(languageId);
                    }
                    break;
                case EventTypes.OnDeviceConnect:
                    bool isOnDeviceDisconnect = false;
                    if (bool.TryParse(eventArg, out isOnDeviceDisconnect))
                    {
                        // The flag parsed from an OnDeviceConnect event is handed to
                        // OnDeviceDisconnect, and that call's result becomes the return value.
                        returnStatus = _UIDeviceModel.OnDeviceDisconnect(isOnDeviceDisconnect);
                    }
                    break;
                case EventTypes.MultiSensorEvent:
                    bool result = false;
                    if (bool.TryParse(eventArg, out result))
                    {
                        // MultiSensorEvent is reported to the model as the end of an upload, with
                        // the parsed bool as its result flag.
                        _UIDeviceModel.OnUploadFinished(result);
                    }
                    break;
                case EventTypes.OnDeviceDisconnect:
                default:
                    break;
            }

            return returnStatus;
        }
    }
}
