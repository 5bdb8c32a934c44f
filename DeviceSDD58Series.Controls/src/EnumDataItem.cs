/*
 * Holds a device variable whose value is chosen from a list of EnumItem entries built from the
 * enumeration definition named by the variable definition's Enum field. Attaching a definition
 * clears the list, rebuilds it through the virtual RefreshEnumItems and raises an Enumeration
 * change; a culture change re-attaches the same definition. Each setter, whether called from the
 * UI, from code or from a device read, resolves its input to an item and keeps the selected item
 * and the stored value in step. Items added to the list are watched, so a Visible change is
 * reported as an Enumeration change.
 */
using System;
using System.ComponentModel;
using System.Linq;
using uDPI.Common;
using DPIDataTypes = uDPI.DataTypes;
using uDPI.Data;
using uDPI.Data.Commands;
using uDPI.Device;
using cCore = uDPI.Core;
using uDPI.Core;
using uDPI.Delegates;
using uDPI.Log;
using uDPI.Localization;
using uDPI.DataTypes;


namespace DeviceSDD58Series.Controls
{
    public class EnumDataItem : DataItem
    {
        /// <summary>
        /// The definition the list is built from; it is kept so a culture change can rebuild from
        /// it, and it is null before attaching and after Dispose.
        /// </summary>
        protected EnumerationDefinition _enumerationDefinition;
       /// <summary>
       /// The selected item, or null when no listed item matches the value; rebuilding or clearing
       /// the list drops it when it is no longer listed.
       /// </summary>
       public EnumItem _currentEnumDataValue;

        /// <summary>
        /// Assigning through this property raises no property change; the setters below raise Value
        /// and Text themselves.
        /// </summary>
        public EnumItem CurrentEnumDataValue
        {
            get
            {
                return _currentEnumDataValue;
            }
            set
            {
                _currentEnumDataValue = value;
            }
        }

        /// <summary>
        /// Created empty by the constructor and set to null by Dispose, which is why most members
        /// check it for null.
        /// </summary>
        public Enumeration Enumeration
        {
            get;
            set;
        }

        public EnumDataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger, OperationMode mode)
            : base(dataItemDefinition, device, stringProvider, logger, mode)
        {
            _Log = logger;
            Enumeration = new Enumeration();

            // Without a definition or a device configuration no enumeration is attached, and the
            // list stays empty until AttachEnumeration is called.
            if (_definition == null || _device?.FDADeviceConfiguration == null)
            {
                _Log.Debug("EnumDataItem :: Device Definition is Null",LogType.FileOnly);
                return;
            }
            if (!string.IsNullOrEmpty(_definition.Enum))
            {
                AttachEnumeration(_device.FDADeviceConfiguration.GetEnumeration(_definition.Enum));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Enumeration != null)
                {
                    // Each item's Visible handler is removed before the item is disposed, so the
                    // items stop referring back to this data item.
                    foreach (EnumItem item in Enumeration)
                    {
                        if (item != null)
                        {
                            item.PropertyChanged -= dataValue_PropertyChanged;
                            item.Dispose();
                        }
                    }
                    Enumeration.Dispose();
                    Enumeration = null;
                }
                if (_currentEnumDataValue != null)
                {
                    _currentEnumDataValue.Dispose();
                    _currentEnumDataValue = null;
                }
                _enumerationDefinition = null;
            }
            base.Dispose(disposing);
        }

        public virtual void AttachEnumeration(EnumerationDefinition enumerationDefinition)
        {
            // Clearing first matters because RefreshEnumItems only appends; the field is set
            // before the rebuild because RefreshEnumItems reads it. A null definition leaves the
            // list empty.
            RemoveAllEnumItems();
            _enumerationDefinition = enumerationDefinition;
            RefreshEnumItems();
            base.OnPropertyChanged("Enumeration");
        }

        public override void OnCultureChanged(string culture)
        {
            // Rebuilds with the same definition so labels are fetched in the new culture; the
            // rebuild also clears the selected item, while the stored value stays.
            AttachEnumeration(_enumerationDefinition);
        }

        public override void GetFormatedText()
        {
            if ((Enumeration == null) || (Value == null))
            {
                return;
            }
            // When no item matches the value, the value's own string form is shown instead.
            EnumItem dataItem = Enumeration
                .Where(e => e.Value == Value)
                .FirstOrDefault();

            _text = dataItem == null ? Value.ToString() : dataItem.Text;
        }

        public override void SetValue(object value)
        {
            if ((value == null) || (_definition == null))
            {
                return;
            }
            // An EnumItem passed in becomes the current item. A plain value is matched to an item
            // by its string form, so 1 and "1" find the same item.
            CurrentEnumDataValue = value as EnumItem;
            if (!(value is EnumItem))
            {
                //To avoid UI exception, When the data type is Bool. we need to parse the value to Bool.
                if (_definition.DataType == "Bool")
                {
                    //While switching language, In some percent we will get value as 0 or 1.
                    if ((value.ToString() == "1") || (value.ToString() == "0"))
                    {
                        // Example: for a Bool variable, 1 becomes true, whose string True matches
                        // the item built from the definition value true by SetUnitValue.
                        value = ((value.ToString() == "1") ? true : false);
                    }
                    else
                    {
                        // A value that is neither 0, 1 nor a boolean string is logged and becomes
                        // false, so it selects the false item.
                        if (!bool.TryParse(value.ToString(), out bool result))
                            _Log.Error(string.Format("BindableEnumDataItem:: SetValue :Failed to get converted value. Value {0} is not able to convert to bool type", value), LogType.FileOnly);
                        value = result;
                    }
                }
                CurrentEnumDataValue = Enumeration
                    .Where(e => e.Value.ToString().Equals(value.ToString()))
                    .FirstOrDefault();
            }
            // No match leaves the selection null and returns without changing the stored value or
            // raising any change.
            if (_currentEnumDataValue == null)
            {
                return;
            }
            // The stored value is set directly, and the item's value is stored rather than the
            // input, so 1 is kept as true.
            _userValue = _currentEnumDataValue.Value;
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }

        public void SetManualValue(object value, bool setHot)
        {
            if (value == null)
            {
                _Log.Info("EnumDataItem :: SetManualValue : value is Null.",LogType.FileOnly);
                return;
            }
            // A plain value that matches no listed item throws; an EnumItem is accepted even if it
            // is not in the list.
            if (!(value is EnumItem) && Enumeration.Where(e => e.Value.ToString().Equals(value.ToString())).FirstOrDefault() == null)
                { throw new ArgumentNullException("enumItem"); }
            _currentEnumDataValue = value as EnumItem ?? Enumeration.Where(e => e.Value.ToString().Equals(value.ToString())).FirstOrDefault();
            if (_currentEnumDataValue == null)
            {
                _Log.Error("EnumDataItem :: SetManualValue : CurrentEnumDataValue is NUll.",LogType.FileOnly);
                return;
            }
            OldValue = _userValue;
            // The item of the value passed in is now current, so its value is written.
            Value = _currentEnumDataValue.Value;
            // Setting IsHot to true makes SetDeviceValue ignore later device reads until it is
            // cleared.
            IsHot = setHot;
        }

        /// <summary>
        /// Unlike SetValue, a plain value is matched against each item's Text or Name, not its
        /// value: given Low, an item whose text or name is Low is chosen.
        /// </summary>
        public override void SetUserValue(object value)
        {
            if ((value == null) || (Enumeration == null))
            {
                return;
            }
            _currentEnumDataValue = value as EnumItem; //Bug# 17540 Typecasting to EnumItem
            if (!(value is EnumItem))
            {
                _currentEnumDataValue = Enumeration
                .Where(e => e.Text.Equals(value.ToString()) || e.Name.Equals(value.ToString()))
                .FirstOrDefault();
            }
            if (_currentEnumDataValue == null)
            {
                _Log.Error("EnumDataItem :: SetUserValue : CurrentEnumDataValue is Null.",LogType.FileOnly);
                return;
            }
            OldValue = _userValue;
            // The base class receives the item's value, not the input text.
            base.SetUserValue(_currentEnumDataValue.Value);
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }

        /// <summary>
        /// Skips the list: the value is stored as given and wrapped in a new item named after its
        /// string form, which is not added to Enumeration, and no Text change is raised.
        /// </summary>
        public void SetDataItemValue(object value)
        {
            if (value == null)
            {
                return;
            }
            _userValue = value;
            _currentEnumDataValue = new EnumItem(value.ToString(), value, _Log);
            OnPropertyChanged("Value");
        }

        public override void SetDeviceValue(ReadResult readResult)
        {
            // Device reads are ignored while IsHot is set, so a pending user edit is not
            // overwritten.
            if ((readResult == null) || (IsHot))
            {
                return;
            }
            ForceSetDeviceValue(readResult);
        }

        public void SetCurrentEnumItem()
        {
            if ((Value == null) || (Enumeration == null))
            {
                return;
            }
            var currentDataItem = Enumeration.Where(e => e.Value.ToString().Equals(Value.ToString())).FirstOrDefault();
            if (currentDataItem != null)
            {
                SetCurrentDataItem(currentDataItem);
            }
        }

        public override void ForceSetDeviceValue(ReadResult readResult)
        {
            if ((readResult == null) || (readResult.GetValue() == null))
            {
                return;
            }
            // Order: SetValue selects the item and stores its value, the SetDeviceValue overload
            // taking a plain value records the device value, and SetCurrentEnumItem matches the
            // stored value to an item again and assigns it through SetCurrentDataItem.
            SetValue(readResult.GetValue());
            SetDeviceValue(readResult.GetValue());
            SetCurrentEnumItem();
            OnPropertyChanged("Value");
        }

        /// <summary>
        /// Converts a definition's string value to the type named by dataType; an empty string is
        /// kept as it is, and a string that fails to parse gives the type's default, because the
        /// TryParse result is ignored. Int8 to Int32 and unknown types become int and Byte to
        /// UInt32 become uint, so Int16 with 7 gives 7 and Byte with x gives 0.
        /// </summary>
        protected void SetUnitValue(string dataType, string elementValue, out object unitValue)
        {
            unitValue = elementValue;

            switch (dataType)
            {
                case "Bool":
                    if (string.IsNullOrEmpty(elementValue))
                    {
                        break;
                    }
                    bool.TryParse(elementValue, out bool boolValue);
                    unitValue = boolValue;
                    break;
                case "Int8":
                case "Int16":
                case "Int24":
                case "Int32":
                    if (string.IsNullOrEmpty(elementValue))
                    {
                        break;
                    }
                    int.TryParse(elementValue, out int intValue);
                    unitValue = intValue;
                    break;
                case "Byte":
                case "UInt16":
                case "UInt24":
                case "UInt32":
                    if (string.IsNullOrEmpty(elementValue))
                    {
                        break;
                    }
                    uint.TryParse(elementValue, out uint uIntValue);
                    unitValue = uIntValue;
                    break;
                case "String":
                    unitValue = elementValue;
                    break;
                case "Float":
                    if (string.IsNullOrEmpty(elementValue))
                    {
                        break;
                    }
                    float.TryParse(elementValue, out float floatValue);
                    unitValue = floatValue;
                    break;
                default:
                    if (!string.IsNullOrEmpty(elementValue))
                    {
                        int.TryParse(elementValue, out int value);
                        unitValue = value;
                    }
                    break;
            }
        }

        /// <summary>
        /// Appends items to the current list without clearing it, so callers clear it first; items
        /// whose IncludeIf names a feature set the device does not match are left out.
        /// </summary>
        public virtual void RefreshEnumItems()
        {
            if (_enumerationDefinition == null)
            {
                _Log.Debug("EnumDataItem :: RefreshEnumItems : EnumerationDefination is Null.",LogType.FileOnly);
                return;
            }
            foreach (EnumItemDefinition enumItemDef in _enumerationDefinition.Children)
            {
                // A null device ends the rebuild without sorting or clearing the selection.
                if (_device == null)
                {
                    _Log.Debug("EnumDataItem :: RefreshEnumItems : Device is Null",LogType.FileOnly);
                    return;
                }
                if ((enumItemDef != null) && (string.IsNullOrEmpty(enumItemDef.IncludeIf) || _device.IsFeatureSetMatch(enumItemDef.IncludeIf)))
                {
                    if (_definition == null)
                    {
                        return;
                    }
                    // The raw value must not be null; SetUnitValue then replaces it with the value
                    // typed by the variable's data type.
                    object unitValue = enumItemDef.Value ?? throw new ArgumentNullException("unitValue");
                    SetUnitValue(_definition.DataType, enumItemDef.Value, out unitValue);
                    string itemText = string.Empty;
                    // The text is the localized prefix, then the delimiter, then the localized
                    // label: prefix A, delimiter - and label B give A-B.
                    if (!string.IsNullOrEmpty(enumItemDef.PrefixLabel))
                    {
                        itemText += _resourceProvider.GetString(enumItemDef.PrefixLabel);
                        itemText += enumItemDef.Delimiter;
                    }
                    itemText += _resourceProvider.GetString(enumItemDef.Label);
                    EnumItem item = new EnumItem(enumItemDef.Name, unitValue, itemText, _Log);
                    item.EnumItemDefinition = enumItemDef;
                    AddEnumItem(item);
                }
            }
            if (Enumeration == null)
            {
                return;
            }
            // A selected item that did not survive the rebuild is dropped.
            if ((_currentEnumDataValue != null) && (!Enumeration.Contains(_currentEnumDataValue)))
            {
                _currentEnumDataValue = null;
            }
                    if (_definition == null)
                    {
                        return;
                    }
            if (_definition.IsSort)
            {
                // OrderBy buffers the items before the loop changes the list, so moving each to
                // the end in text order sorts it: texts C, A, B become C, B, A, then C, A, B, then
                // A, B, C.
                foreach (var item in Enumeration.OrderBy(variable => variable.Text))
                {
                    Enumeration.Remove(item);
                    Enumeration.Add(item);
                }
            }
        }

        public void AddEnumItem(string item)
        {
            // Adds the item already found under this name in the list; an unknown name adds
            // nothing.
            EnumItem enumItem = GetEnumItem(item);
            if (enumItem == null)
            {
                return;
            }
            Enumeration.Add(enumItem);
            enumItem.PropertyChanged += new PropertyChangedEventHandler(dataValue_PropertyChanged);
        }

        public void AddEnumItem(EnumItem dataValue)
        {
            if ((dataValue == null) || (Enumeration == null))
            {
                return;
            }
            // Subscribing lets the item's Visible changes reach bound views as an Enumeration
            // change.
            Enumeration.Add(dataValue);
            dataValue.PropertyChanged += new PropertyChangedEventHandler(dataValue_PropertyChanged);
        }

     

        private void dataValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Visible changes are forwarded, so showing or hiding an item refreshes the list
            // binding.
            if (e.PropertyName == "Visible")
            {
                OnPropertyChanged("Enumeration");
            }
        }

        public EnumItem GetCurrentDataItem()
        {
            return _currentEnumDataValue;
        }

        public void SetCurrentDataItem(EnumItem selectedDataItem)
        {
            if (selectedDataItem == null)
            {
                return;
            }
            // The selection and the value change together, and a Value change is raised.
            _currentEnumDataValue = selectedDataItem;
            Value = selectedDataItem.Value;
            OnPropertyChanged("Value");
        }

        public void SetCurrentDataItem(int index)
        {
            EnumItem dataItem = GetEnumItem(index);
            SetCurrentDataItem(dataItem);
        }

        public void SetCurrentDataItem(string name)
        {
            EnumItem dataItem = GetEnumItem(name);
             SetCurrentDataItem(dataItem);
        }

        public void SetEnumCurrentDataItem(string value)
        {
            if (_enumerationDefinition == null)
            {
                return;
            }
            // The raw string is matched in the definition, and the item is then picked by the
            // definition's name, because listed items hold typed values rather than the raw
            // strings.
            EnumItemDefinition enumItemDefinition = _enumerationDefinition.GetItemMatchingValue(value);
            if (enumItemDefinition == null)
            {
                return;
            }
            SetCurrentDataItem(enumItemDefinition.Name);
        }

        public EnumItem GetEnumItem(int index)
        {
            if (Enumeration == null)
            {
                return null;
            }
            return Enumeration[index];
        }

        public void RemoveEnumItem(int index)
        {
            if (Enumeration == null)
            {
                return;
            }
            EnumItem dataItem = Enumeration[index];
            RemoveEnumItem(dataItem);
        }

        public void RemoveAllEnumItems()
        {
            // Clears the selection along with the list but raises no change; AttachEnumeration
            // raises Enumeration after rebuilding.
            if (Enumeration != null)
            {
                Enumeration.Clear();
                _currentEnumDataValue = null;
            }
        }

        public void RemoveEnumItem(EnumItem enumItem)
        {
            if ((enumItem == null) || (Enumeration == null))
            {
                return;
            }
            // Raises an Enumeration change so bound lists drop the item.
            Enumeration.Remove(enumItem);
            OnPropertyChanged("Enumeration");
        }

        public void RemoveEnumItem(string name)
        {
            EnumItem dataItem = GetEnumItem(name);
            if (dataItem != null)
            {
                RemoveEnumItem(dataItem);
            }
        }

        public void ShowItem(int index)
        {
            EnumItem dataItem = GetEnumItem(index);
            ShowItem(dataItem);
        }

        public void ShowItem(string name)
        {
            EnumItem dataItem = GetEnumItem(name);
            ShowItem(dataItem);
        }

        public void ShowItem(EnumItem enumItem)
        {
            if (enumItem == null)
            {
                return;
            }
            // Through the handler attached in AddEnumItem, this shows up as an Enumeration change.
            enumItem.Visible = true;
        }

        public void HideItem(int index)
        {
            EnumItem dataItem = GetEnumItem(index);
            HideItem(dataItem);
        }

        public void HideItem(string name)
        {
            EnumItem dataItem = GetEnumItem(name);
            HideItem(dataItem);
        }

        public void HideItem(EnumItem enumItem)
        {
            if (enumItem == null)
            {
                return;
            }
            enumItem.Visible = false;
        }

        public EnumItem GetEnumItem(string name)
        {
            if (Enumeration == null)
            {
                return null;
            }
            return Enumeration.GetEnumItem(name);
        }

        public void Refresh()
        {
            // Raises an Enumeration change without rebuilding the list, unlike AttachEnumeration.
            OnPropertyChanged("Enumeration");
        }
    }
}
