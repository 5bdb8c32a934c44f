using System;
using uDPI.Data;
using uDPI.Common;
using uDPI.Device;
using uDPI.Util;
using uDPI.Log;
using uDPI.DataTypes.DataValues;
using uDPI.Localization;
using System.Globalization;
using System.Windows;

namespace DeviceSDD58Series.Controls
{
    /// <summary>
    /// Class to implement DataItem of type DateTime
    /// </summary>
    public class DateDataItem : DataItem
    {
        /// <summary>
        /// Data item for date values, shown either as a DateTime or as a count of seconds.
        /// </summary>
        private DateTime _CurrentDate = DateTime.MinValue;
        private string _Format = string.Empty;
        /// <summary>
        /// DateTime constructor
        /// </summary>
        /// <param name="dataItemDefinition"> Definition</param>
        /// <param name="device">Device</param>
        /// <param name="stringProvider"> String provider</param>
        /// <param name="logger"> Logger</param>
        /// <param name="mode">Operation Mode</param>
        public DateDataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger, OperationMode mode)
            : base(dataItemDefinition, device, stringProvider, logger, mode)
        {
            _Log = logger;
            if (dataItemDefinition == null)
            {
                return;
            }
            _Format = dataItemDefinition.DisplayFormat;
        }
        /// <summary>
        /// Used to set the CurrentDate
        /// </summary>
        /// <param name="date">date</param>
        public void SetCurrentDataItem(DateTime date)
        {
            _CurrentDate = date;
        }
        /// <summary>
        /// Converts the value to text according to format
        /// </summary>
        public override void GetFormatedText()
        {
            // DateTime values, and text that reads as a date, are shown as date only; a numeric
            // value is read as seconds added to 1 January 1996, so 86400 becomes 2 January 1996.
            if (Value == null)
            {

                _Log.Debug("DateDataItem :: GetFormatedText : Value is Null.");
                return;
            }
            DateTime dt;
            if ((Value is DateTime || Value is string) && DateTime.TryParse(Value.ToString(), out dt))
            {
                _text = dt.Date.ToString("d", CultureInfo.CurrentCulture);
            }
            else
            {
                double seconds;
                if (double.TryParse(Value.ToString(), out seconds))
                {
                    TimeSpan ts = TimeSpan.FromSeconds(seconds);
                    int _count = 0;
                    int.TryParse(Value.ToString(), out _count);

                    // A zero value sets "None", but this is overwritten below when a display
                    // format is set.
                    if (seconds == 0) _text = "None";
                    DateTime date = new DateTime(1996, 1, 1) + ts;
                    // With no display format, a nonzero value is shown as date only.
                    if (string.IsNullOrEmpty(_Format))
                    {
                        if (seconds != 0) _text = date.Date.ToString("d", CultureInfo.CurrentCulture);
                        return;
                    }
                    _text = string.Format(_Format, date);
                }
            }
        }

        /// <summary>
        /// To get the curent data item
        /// </summary>
        public DateTime GetCurrentDataItem()
        {
            return _CurrentDate;
        }
       /// <summary>
       /// Used to Set the user value
       /// </summary>
        public override void SetUserValue(object value)
        {
            // Input that does not parse as a date is ignored without a log entry, and _CurrentDate
            // keeps its date.
            if(value == null)
            {
                _Log.Info("DateDataItem :: SetUserValue : value is Null.");
                return;
            }
            DateTime date;
            if(DateTime.TryParse(value.ToString(), out date))
            {
                _CurrentDate = date;
                base.SetUserValue(_CurrentDate);
                // Raised again because the base method may return early without notifying.
                base.OnPropertyChanged("Value");
            }
        }
    }
}
