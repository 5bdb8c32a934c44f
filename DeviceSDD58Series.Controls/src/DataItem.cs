/*
 * Keeps one configured device variable as two values: DeviceValue, the last value read from the
 * device, and Value, the value shown to and edited by the user. Events are raised as either value
 * changes. User input enters through Text or UserValue, is formatted by SetUserValue and
 * SetFormatedValue, and is then compared with DeviceValue to set IsHot. Device reads enter through
 * SetDeviceValue, which moves the read into Value only while IsHot is false, so a pending edit
 * survives later reads. GetWritableValue and GetItemToRead turn the item into write and read
 * requests named after its definition.
 */
using System;
using uDPI.Data;
using uDPI.Common;
using uDPI.DataTypes.DataValues;
using uDPI.Util;
using uDPI.Configuration;
using System.Globalization;
using System.Security.Policy;
namespace DeviceSDD58Series.Controls
{
    /// <summary>
    /// Adds user-input handling, visibility and enable events, and request building to
    /// DataItemBase; assigning the base Value property runs the SetValue override below.
    /// </summary>
    public class DataItem : DataItemBase, IDataItem
    {        
        #region variables
        /// <summary>
        /// Backing delegates for the four events below; each stays null until a handler is added,
        /// and the OnDataItem raisers check for that before invoking.
        /// </summary>
        private DataItemEventArgs.DataItemHiddenEventDelegate _DataItemHidden;
        private DataItemEventArgs.DataItemVisibleEventDelegate _DataItemVisible;
        private DataItemEventArgs.DataItemEnabledEventDelegate _DataItemEnabled;
        private DataItemEventArgs.DataItemDisabledEventDelegate _DataItemDisabled;
        protected uDPI.Common.OperationMode _operationMode;
        #endregion
        #region events
        public event DataItemEventArgs.DataItemHiddenEventDelegate DataItemHidden
        {
            add { _DataItemHidden += value; }
            remove { _DataItemHidden -= value; }
        }
        public event DataItemEventArgs.DataItemVisibleEventDelegate DataItemVisible
        {
            add { _DataItemVisible += value; }
            remove { _DataItemVisible -= value; }
        }
        public event DataItemEventArgs.DataItemEnabledEventDelegate DataItemEnabled
        {
            add { _DataItemEnabled += value; }
            remove { _DataItemEnabled -= value; }
        }
        public event DataItemEventArgs.DataItemDisabledEventDelegate DataItemDisabled
        {
            add { _DataItemDisabled += value; }
            remove { _DataItemDisabled -= value; }
        }
        #endregion
        #region constructor
        /// <summary>
        /// Cached display string refreshed by GetFormatedText; when Value is null it keeps its last
        /// content, which starts out empty.
        /// </summary>
        protected string _text = string.Empty;
        public DataItem(VariableDefinition dataItemDefinition, uDPI.Device.IClientDevice device, uDPI.Localization.IResourceProvider stringProvider, uDPI.Log.ILogger logger, OperationMode operationMode)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            _Log = logger;
            _operationMode = operationMode;
        }
        #endregion
        #region public methods
        public virtual string Text
        {
            get
            {
                // Reading Text reformats first, so the cached string follows the current Value.
                this.GetFormatedText();
                return _text;
            }
            set
            {
                // Writes are ignored until the first non-null SetValue has completed and while
                // SetValue raises its notifications, because _textChangeNotify is false at those
                // times.
                if (_textChangeNotify)
                {
                    SetUserValue(value);
                }
            }
        }
        public object UserValue
        {
            get { return Value; }
            // Unlike Text, setting UserValue always goes through SetUserValue, whatever
            // _textChangeNotify holds.
            set { SetUserValue(value); }
        }

        /// <summary>
        /// Set to DeviceValue at the start of each accepted SetUserValue call, so it holds the
        /// device value that the edit replaces.
        /// </summary>
        public object OldValue { get; set; }
        /// <summary>
        /// Used only for Array type values, during User Input Time
        /// </summary>
        public string ValidationError { get; set; }
        #endregion

        #region methods
        public virtual void GetFormatedText()
        {
            if (Value == null)
            {
                return;
            }
            _text = Value.ToString();
        }
        public virtual void SetUserValue(object value)
        {
            if (_definition == null)
            {
                _Log.Error("DataItem :: SetUserValue : Definition is Null.");
                return;
            }
            // Null or empty input is rejected for every type except String, where an empty value
            // is a valid edit; an empty entry on a numeric item logs an error and leaves Value,
            // IsHot and OldValue unchanged.
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                if (_definition.DataType != "String")
                {
                    _Log.Error("DataItem :: SetUserValue : UserValue is Null");
                    return;
                }
            }

            OldValue = DeviceValue;
            // Formatting comes before the comparison, so the device value is compared with the
            // Value that GetWritableValue will send, not with the raw input.
            SetFormatedValue(value);
            ValueComparer comparer = new ValueComparer(_definition.DataType, _Log);
            // Setting IsHot also updates Status: GOOD_HOT, or UNCERTAIN when the data is flagged
            // invalid; when false, GOOD_DYNAMIC_DATA or GOOD_DATA.
            IsHot = comparer.Comapre(_deviceValue, Value) != 0;
            // Raised only after Value and IsHot are updated, so UserChangedDataItem handlers see
            // the new state.
            OnUserValueChanged(this, new DataItemEventArgs(this));
        }

        /// <summary>
        /// Raises UserChangedDataItem without touching Value or IsHot; the argument is not used.
        /// </summary>
        public virtual void SetUserChangedValue(object value)
        {
            OnUserValueChanged(this, new DataItemEventArgs(this));
        }

        /// <summary>
        /// Precedence is DisplayFormat, then DynamicPrecision, then the current culture's short
        /// date pattern for Date items, and otherwise the input unchanged. Assigning Value runs
        /// SetValue, which ignores null, so a null formatting result keeps the previous Value.
        /// </summary>
        public void SetFormatedValue(object userValue)
        {
            if (_definition == null || _device == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(_definition.DisplayFormat))
            {
                Value = _device.GetFormattedText(_definition.Formatter, userValue, _definition.DisplayFormat);
            }
            else if (!string.IsNullOrEmpty(_definition.DynamicPrecision))
            {
                Value = _device.GetFormattedText(_definition.Formatter, userValue, _definition.DynamicPrecision);
            }
            else
            {
                if (_definition.DataType == "Date")
                {
                    string dateFormatPattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                    Value = _device.GetFormattedText(_definition.Formatter, userValue, dateFormatPattern);
                }
                else
                {
                    Value = userValue;
                }
            }
        }

        /// <summary>
        /// Each raiser invokes its event only when a handler is attached, passing this item in new
        /// event args.
        /// </summary>
        protected void OnDataItemHidden()
        {
            if (_DataItemHidden != null)
                _DataItemHidden(this, new DataItemEventArgs(this));
        }

        protected void OnDataItemVisible()
        {
            if (_DataItemVisible != null)
                _DataItemVisible(this, new DataItemEventArgs(this));
        }

        protected void OnDataItemEnabled()
        {
            if (_DataItemEnabled != null)
                _DataItemEnabled(this, new DataItemEventArgs(this));
        }

        protected void OnDataItemDisabled()
        {
            if (_DataItemDisabled != null)
                _DataItemDisabled(this, new DataItemEventArgs(this));
        }

        public override void SetValue(object value)
        {
            // A null value is ignored, so Value cannot be cleared through this path.
            if (value == null)
                return;

            // While the three notifications fire, the Text setter is a no-op, so a binding that
            // writes Text back in reaction does not re-enter SetUserValue. The flag ends up true
            // whatever it held before.
            _textChangeNotify = false;
            _userValue = value;
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
            OnPropertyChanged("UserValue");
            _textChangeNotify = true;         
        }

        public override string ToString()
        {
            // Reading Text here runs GetFormatedText, so the result shows the name and the current
            // display form joined by " = ".
            return string.Format("{0} = {1}", Name, Text);
        }

        public virtual void SetDeviceValue(uDPI.DataTypes.ReadResult readResult)
        {
            if (readResult == null)
            {
                _Log.Error("DataItem :: SetDeviceValue : ItemValueResult is Null.");
                return;
            }
            // The device side is updated first; Value follows only when no user edit is pending,
            // and it is then formatted the same way as user input.
            SetDeviceValue(readResult.GetValue());
            if (!IsHot)
            {
                Value = readResult.GetValue();
                SetFormatedValue(Value);
            }
        }

        protected void SetDeviceValue(object value)
        {
            if (_definition == null)
            {
                _Log.Debug("DataItem :: SetDeviceValueInternal : Definition is Null.");
                return;
            }
            uDPI.Util.ValueComparer comparer = new uDPI.Util.ValueComparer(_definition.DataType, _Log);
            // The comparison uses the definition's data type, and only a difference replaces
            // DeviceValue. DeviceValueChanged fires before that assignment, so handlers reading
            // DeviceValue still see the previous value.
            if (comparer.Comapre(_deviceValue, value) != 0)
            {
                OnDeviceValueChanged(this, new DataItemEventArgs(this));
                if (!string.IsNullOrEmpty(_definition.DisplayFormat))
                {
                    DeviceValue = _device.GetFormattedText(_definition.Formatter, value, _definition.DisplayFormat);
                }
                else if (!string.IsNullOrEmpty(_definition.DynamicPrecision))
                {
                    DeviceValue = _device.GetFormattedText(_definition.Formatter, value, _definition.DynamicPrecision);
                }
                else
                {
                    DeviceValue = value;
                }
            }
            // Fires after every read that reaches this point, changed or not; a missing definition
            // returns earlier and skips it.
            OnReadCompleted(this, new DataItemEventArgs(this));                
        }

        public virtual void ForceSetDeviceValue(uDPI.DataTypes.ReadResult itemResult)
        {
            if (itemResult == null)
            {
                _Log.Error("DataItem::ForceSetDeviceValue:Failed to set the value, invalid input arguments received.");
                return;
            }
            // Unlike SetDeviceValue, this overwrites Value with the unformatted result even when
            // IsHot is true, and IsHot is not recalculated.
            Value = itemResult.GetValue();
            SetDeviceValue(Value);
        }
        public virtual void ForceSetDeviceValue(object itemValueResult)
        {
            if (itemValueResult == null)
            {
                _Log.Debug("DataItem :: ForceSetDeviceValue : Error to load itemValue Result.");
                return;
            }
            Value = itemValueResult;
            SetDeviceValue(Value);
        }

        public virtual uDPI.DataTypes.WriteSpecifier GetWritableValue()
        {
            if (_definition == null)
            {
                _Log.Error("DataItem::GetWritableValue:Failed to get the writable values, Definition is null for requested item");
                return null;
            }            
            // The write carries Value, converted to a DataValue of the definition's data type, not
            // DeviceValue.
            DataValue dataValue = DataValue.GetDataValue(DPIUtility.GetDataType(_definition.DataType), Value);
            return new uDPI.DataTypes.WriteSpecifier(_definition.Name, dataValue);
        }

        public virtual uDPI.DataTypes.ReadSpecifier GetItemToRead()
        {
            if (_definition == null)
            {
                _Log.Error("DataItem::GetItemToRead:Failed to get the Read Item Specifier, Definition is null for requested item");
                return null;
            }
            // Reads are requested by definition name alone; with no definition null is returned,
            // so callers must check.
            return new uDPI.DataTypes.ReadSpecifier(_definition.Name);
        }
        #endregion
    }
}
