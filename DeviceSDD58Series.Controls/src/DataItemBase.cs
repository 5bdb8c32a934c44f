using System; 
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;

using uDPI.Data;
using uDPI.Common;
using uDPI.DataTypes;
using uDPI.Device;
using uDPI.Delegates;
using uDPI.Log;
using uDPI.Configuration;
using System.Windows.Threading;
using uDPI.Core;
using uDPI.Localization;

namespace DeviceSDD58Series.Controls
{
    /// <summary>
    /// DataItemBase holds the common variables and members which are used to implement the different dataitem controls
    /// </summary>
    public abstract class DataItemBase : DPIBase
    {
        #region variables
        /// <summary>
        /// DeviceAdapter Instance
        /// </summary>
        protected IClientDevice _device;
        /// <summary>
        /// This flag used to avoid text change during initial set value
        /// </summary>
        protected bool _textChangeNotify;
        /// <summary>
        /// Time of data modification time at the source side only
        /// </summary>
        protected DateTime _sourceTimeStamp;
        /// <summary>
        /// resource provider
        /// </summary>
        protected IResourceProvider _resourceProvider;
        /// <summary>
        /// Definition for configurtion reference
        /// </summary>
        protected VariableDefinition _definition;
        /// <summary>
        /// Device written string
        /// </summary>
        protected object _deviceValue;
        /// <summary>
        /// User written string
        /// </summary>
        protected object _userValue;
        /// <summary>
        /// Used for initiating the Specific control
        /// </summary>
        protected bool _isChecked;
        /// <summary>
        /// Holds the input received from user
        /// </summary>
        protected bool _isHot;
        /// <summary>
        /// Holds the invalid data status
        /// </summary>
        protected bool _isInvalidData;
        /// <summary>
        /// Holds the dynamic data status
        /// </summary>
        protected bool _isDynamicData;        
        /// <summary>
        /// Starts as good data, so no status icon is loaded until one of the status flags first
        /// changes.
        /// </summary>
        private IOStatus _Status = IOStatus.IO_QUALITY_GOOD_DATA;
        private string _StatusToolTip = string.Empty;
        private ImageSource _Source;
        /// <summary>
        /// Visibility
        /// </summary>
        protected bool _isVisible = true;
        /// <summary>
        /// dis/Enabling
        /// </summary>
        protected bool _isEnabled = true;
        /// <summary>
        /// Used to hold the label name for control 
        /// </summary>
        private string _Label = string.Empty;
        #endregion

        #region properties

        protected IResourceProvider ResourceProvider
        {
            get { return _resourceProvider; }
        }
        /// <summary>
        /// Dataitems can be used to hold the Settings/Config values also. This property return the dataitem relation
        /// </summary>
        public VariableDefinition Definition
        {
            get { return _definition; }
        }
        /// <summary>
        /// This property returns true if the dataitem is holding the device parameter value (else it will represent the local/application parameter value
        /// </summary>
        public bool IsDeviceItem
        {
            get
            {
                // Anything not marked "Application", including a missing definition or a missing
                // source, counts as a device item.
                if (_definition == null || _definition.Source == "Device" || _definition.Source != "Application")
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// This property returns true if the dataitem is stored as static data
        /// </summary>
        public bool IsStaticItem
        {
            // Throws if the definition is null, for example after Dispose.
            get
            {
                if (_definition.StorageType == "Static")
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Holds the value which has been written to the device by user
        /// </summary>
        public object DeviceValue
        {
            get { return _deviceValue; }
            set
            {
                _deviceValue = value;
                OnPropertyChanged("DeviceValue");
            }
        }
        /// <summary>
        /// Holds the value which has read and converted to text (formatted text)
        /// </summary>
        public object Value
        {
            get { return _userValue; }
            set { SetValue(value); }
        }
        /// <summary>
        /// This  property used to hold the boolean value of check box control
        /// </summary>
        public bool Checked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("Checked");
            }
        }
        /// <summary>
        /// This property indicates the Control status. OPC quality & quality sub status 
        /// </summary>
        public IOStatus Status
        {
            get
            {
                return _Status;
            }
            set
            {
                _Status = value;
                OnPropertyChanged("Status");
                SetStatus(_Status);
            }
        }
        /// <summary>
        /// Used for displaying Status of datacontrol
        /// </summary>
        public string StatusToolTip
        {
            get
            {
                return _StatusToolTip;
            }
            set
            {
                _StatusToolTip = value;
                OnPropertyChanged("StatusToolTip");
            }
        }
        /// <summary>
        /// Indicates the input from the operator which has not been written to device yet
        /// </summary>
        public bool IsHot
        {
            // Status priority when hot: invalid data wins over hot; when not hot, dynamic wins
            // over plain good data.
            get
            {
                return _isHot;
            }
            set
            {
                _isHot = value;
                OnPropertyChanged("IsHot");
                if (value)
                {
                    if (_isInvalidData) Status = IOStatus.IO_QUALITY_UNCERTAIN;
                    else Status = IOStatus.IO_QUALITY_GOOD_HOT;
                }
                else
                {
                    if (_isDynamicData) Status = IOStatus.IO_QUALITY_GOOD_DYNAMIC_DATA;
                    else Status = IOStatus.IO_QUALITY_GOOD_DATA;
                }
            }
        }
        /// <summary>
        /// Indicates the value received from device is out side the valid range (defined as Validator element at device configuration
        /// </summary>
        public bool IsInvalidData
        {
            get
            {
                return _isInvalidData;
            }
            // Clearing the invalid flag returns to hot or good data; dynamic status is not
            // restored here.
            set
            {
                _isInvalidData = value;
                OnPropertyChanged("IsInvalidData");
                if (value) Status = IOStatus.IO_QUALITY_UNCERTAIN;
                else
                {
                    if (_isHot) Status = IOStatus.IO_QUALITY_GOOD_HOT;
                    else Status = IOStatus.IO_QUALITY_GOOD_DATA;
                }
            }
        }
        /// <summary>
        /// Indicates the value received from device is dynamic data (i.e. data can be changed in oscillation manner like sample value, measured value, limit value)
        /// </summary>
        public bool IsDynamicData
        {
            get
            {
                return _isDynamicData;
            }
            // Dynamic and invalid together give BAD; clearing dynamic always returns to good data,
            // even when the item is hot or invalid.
            set
            {
                _isDynamicData = value;
                OnPropertyChanged("IsDynamicData");
                if (value)
                {
                    if (_isInvalidData) Status = IOStatus.IO_QUALITY_BAD;
                    else Status = IOStatus.IO_QUALITY_GOOD_DYNAMIC_DATA;
                }
                else
                {
                    Status = IOStatus.IO_QUALITY_GOOD_DATA;
                }
            }
        }
        /// <summary>
        /// This property indicates the visibility of the control based on the function activation (or authorization) or device based validation rules defined at configuration.
        /// </summary>
        public bool Visible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
                OnPropertyChanged("Visible");
            }
        }
        /// <summary>
        /// This property indicates the enable/disable status of the control based on the function activation (or authorization) or device based validation rules defined at configuration.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("Enabled");
            }
        }
        /// <summary>
        /// This property returns the Configuration Name of the definition
        /// </summary>
        public string Name
        {
            // Throws once the definition is null, for example after Dispose.
            get { return _definition.Name; }
        }
        /// <summary>
        /// Display Name for Data Item
        /// </summary>
        public string Label
        {
            get { return _Label; }
            set
            {
                _Label = value;
                OnPropertyChanged("Label");
            }
        }
        /// <summary>
        /// Used for show the image in data controls
        /// </summary>
        public ImageSource Source
        {
            get
            {
                return _Source;
            }
            // The assignment runs later through the dispatcher of the calling thread, so reading
            // Source right after setting it may still return the old image.
            set
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => {
                    {
                        _Source = value;
                        OnPropertyChanged("Source");
                    }
                }));
            }
        }
        /// <summary>
        /// Source Time Stamp
        /// </summary>
        public DateTime SourceTimeStamp
        {
            get { return _sourceTimeStamp; }
        }
        #endregion
        #region events
        private DataItemValueChangedEventDelegate _UserChangedDataItem;
        private DataItemValueChangedEventDelegate _DeviceValueChanged;
        private DataItemEventArgs.DataItemReadEventDelegate _ReadCompleted;
        #endregion

        #region events
        /// <summary>
        /// User changed the text of dataitem
        /// </summary>
        public event DataItemValueChangedEventDelegate UserChangedDataItem
        {
            add
            {
                _UserChangedDataItem += value;
            }
            remove
            {
                _UserChangedDataItem -= value;
            }
        }

        public event DataItemValueChangedEventDelegate DeviceValueChanged
        {
            add
            {
                _DeviceValueChanged += value;
            }
            remove
            {
                _DeviceValueChanged -= value;
            }
        }

        public event DataItemEventArgs.DataItemReadEventDelegate ReadCompleted
        {
            add
            {
                _ReadCompleted += value;
            }
            remove
            {
                _ReadCompleted -= value;
            }
        }
        #endregion
        #region constructor
        /// <summary>
        /// Subscribes to language changes; Dispose removes the handler so the provider does not
        /// keep this item alive. The string provider must not be null.
        /// </summary>
        public DataItemBase(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(logger)
        {
            _Log = logger;
            _definition = dataItemDefinition;
            _device = device;
            _resourceProvider = stringProvider;
            _resourceProvider.LanguageChanged += OnCultureChanged;
        }
        #endregion

        #region methods
        /// <summary>
        /// raise the device change event
        /// </summary>
        /// <param name="e">DataItemEventArgs</param>
        protected void OnDeviceValueChanged(object sender, DataItemEventArgs e)
        {
            if (_DeviceValueChanged != null)
            {
                _DeviceValueChanged(this, e);
            }
        }

        protected void OnReadCompleted(object sender, DataItemEventArgs e)
        {
            if (_ReadCompleted != null)
            {
                _ReadCompleted(this, e);
            }
        }

        /// <summary>
        /// raise the user value changed event
        /// </summary>
        /// <param name="e">DataItemEventArgs</param>
        protected void OnUserValueChanged(object sender, DataItemEventArgs e)
        {
            if (_UserChangedDataItem != null)
            {
                _UserChangedDataItem(this, e);
            }
        }
        /// <summary>
        /// Event handler for the culture change
        /// </summary>
        /// <param name="culture">current culture info</param>
        public virtual void OnCultureChanged(string culture)
        {

        }
        /// <summary>
        /// set the text value of data item
        /// </summary>
        /// <param name="value">object</param>
        public virtual void SetValue(object value)
        {
            _userValue = value;
        }
        /// <summary>
        /// This function sets the control status image and tool tip text based on the data status and validation information
        /// </summary>
        /// <param name="status">IOStatus</param>
        private void SetStatus(IOStatus status)
        {
            // Statuses without a case, such as good data, leave the image path empty, which clears
            // the icon and keeps the old tooltip.
            string imagePath = string.Empty;
            string statusText = string.Empty;
            switch (status)
            {
                case IOStatus.IO_QUALITY_BAD:
                    imagePath = "Error.ico";
                    statusText = ResourceProvider.GetString("res_Error");
                    break;
                case IOStatus.IO_QUALITY_GOOD_HOT:
                    imagePath = "Edit.ico";
                    statusText = ResourceProvider.GetString("res_Value_Changed");
                    break;
                case IOStatus.IO_QUALITY_GOOD_INSECURE:
                    imagePath = "onload.ico";
                    statusText = ResourceProvider.GetString("res_Insecure_Value");
                    break;
                case IOStatus.IO_QUALITY_GOOD_DYNAMIC_DATA:
                    imagePath = "onread.ico";
                    statusText = ResourceProvider.GetString("res_Dynamic_Value");
                    break;
                case IOStatus.IO_QUALITY_UNCERTAIN:
                    imagePath = "Warning.ico";
                    // Uses the first validator that has an error description; items without one
                    // set the generic warning, which a later validator with a description can
                    // still replace.
                    if (_definition != null && _definition.Children != null)
                    {
                        // at one time single validation will be active on or more number of validation can be defined
                        foreach (IConfigurationElement element in _definition.Children)
                        {
                            if (element != null)
                            {
                                if (element is ValidatorDefinition)
                                {
                                    ValidatorDefinition validator = element as ValidatorDefinition;
                                    if (string.IsNullOrEmpty(validator.ErrorDescription))
                                    {
                                        statusText = ResourceProvider.GetString("res_Warning");
                                    }
                                    else
                                    {
                                        statusText = ResourceProvider.GetString(validator.ErrorDescription);
                                        break;
                                    }
                                }
                                else
                                {
                                    statusText = ResourceProvider.GetString("res_Warning");
                                }
                            }
                        }
                    }
                    else
                    {
                        statusText = ResourceProvider.GetString("res_Warning");
                    }
                    break;
            }
            BitmapImage imgBitmap = null;
            // With no device package or no image the method returns early, so StatusToolTip is not
            // updated.
            if (_device == null || _device.Package == null || string.IsNullOrEmpty(imagePath))
            {
                Source = null;
                return;
            }
            using (Stream imageStream = _device.Package.GetFileStream(imagePath))
            {
                if (imageStream != null)
                {
                    imgBitmap = new BitmapImage();
                    imgBitmap.BeginInit();
                    // The stream is closed when the using block ends, so the image has to be fully
                    // decoded before then; Freeze lets other threads use it.
                    imgBitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    imgBitmap.StreamSource = imageStream;
                    imgBitmap.EndInit();
                    imgBitmap.Freeze();
                    imageStream.Close();
                }
                else
                {
                    _Log.Error(string.Format("DataControl::SetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", imagePath));
                }
            }
            Source = imgBitmap;
            this.StatusToolTip = statusText;
        }
        
        /// <summary>
        /// Returns an empty list when no related-items group exists; every child is cast to
        /// GroupItemDefinition, so any other element type throws.
        /// </summary>
        public virtual DpiList<ReadSpecifier> GetRelatedDataItems()
        {
            DpiList<ReadSpecifier> relatedItems = new DpiList<ReadSpecifier>();
            if (!this.Definition.ContainsElement("RelatedItems"))
            {
                return relatedItems;
            }
            GroupDefinition relatedItemsGroup = this.Definition.GetElement("RelatedItems") as GroupDefinition;
            if (relatedItemsGroup == null || relatedItemsGroup.Children == null)
            {
                return relatedItems;
            }
            foreach (IConfigurationElement element in relatedItemsGroup.Children)
            {
                ReadSpecifier read = new ReadSpecifier(((GroupItemDefinition)element).Name);
                relatedItems.Add(read);
            }
            return relatedItems;
        }

        public virtual void UpdateRelatedItem(ReadResult valueResult)
        {
        }
        #endregion

        /// <summary>
        /// Clears the references so the item is not used after disposal; members that read the
        /// definition will throw afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_resourceProvider != null)
                {
                    _resourceProvider.LanguageChanged -= OnCultureChanged;
                    _resourceProvider = null;
                }
                _Source = null;
                _device = null;
                _definition = null;
            }
            base.Dispose(disposing);
        }
    }
}
