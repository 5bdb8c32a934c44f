/*
 * Builds an enumerated data item's list from the device, where some entries take their display
 * text from another device variable instead of a localized label. A refresh first reads the
 * definition's rememberable variable, and everything else happens inside that read's callback. The
 * callback adds label-based items directly, starts a further read for each item with a special
 * name, and finally writes the remembered value back to the device. Items with special names are
 * added later, from their own read callbacks, while the inherited members manage the list, the
 * current item and value conversion.
 */
using System;
using System.Linq;
using uDPI;
using uDPI.Common;
using uDPI.Data;
using DPIDataTypes = uDPI.DataTypes;
using uDPI.Device;
using uDPI.Log;
using uDPI.Localization;
using uDPI.Delegates;
using uDPI.Util;
using uDPI.DataTypes;
using uDPI.DataTypes.DataValues;
using uDPI.Core;

namespace DeviceSDD58Series.Controls
{
    public class BindableSpecialEnumVariable : EnumDataItem
    {
        public BindableSpecialEnumVariable(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger, OperationMode mode) 
            : base(dataItemDefinition, device, stringProvider, logger, mode)
        {
            _Log = logger;
        }

        /// <summary>
        /// Items are built only inside the callback of the rememberable-item read, so a definition
        /// without a rememberable item leaves the list as it was; the list is not cleared here,
        /// which AttachEnumeration does before calling this.
        /// </summary>
        public override void RefreshEnumItems()
        {
            // Filled inside the read callback, which also writes it back once the list is built.
            object rememberableItemValue = null;
            // Collects every special name requested so far; each special-name callback filters it
            // down to its own item's name.
            DpiList<ReadSpecifier> specialNames = new DpiList<ReadSpecifier>();

            if ((_enumerationDefinition == null) || (_device == null))
            {
                return;
            }
            if (!string.IsNullOrEmpty(_enumerationDefinition.RememberableItem))
            {
                DpiList<ReadSpecifier> itemsToRead = new DpiList<ReadSpecifier>();
                itemsToRead.Add(new ReadSpecifier(_enumerationDefinition.RememberableItem));
                // High-priority read of the variable whose value must survive the refresh; its
                // value is captured here for the write at the end.
                _device.Read(new OperationContext() { Priority = Priorities.High, OperationMode = _operationMode }, itemsToRead, (readResponse) =>
                {
                    if (readResponse != null)
                    {
                        // Only the first result is used; a null response or result leaves the
                        // remembered value null, and that null is still passed to the write.
                        ReadResult rResult = readResponse.FirstOrDefault();
                        if (rResult != null)
                        {
                            rememberableItemValue = rResult.GetValue();
                        }
                    }
                            if (_enumerationDefinition != null)
                            {
                                foreach (EnumItemDefinition enumItemDef in _enumerationDefinition.Children)
                                {
                                    string itemText = string.Empty;
                                        object unitValue;
                                        // Items whose IncludeIf names a feature set the device
                                        // does not match are skipped; an empty IncludeIf always
                                        // includes the item.
                                        if ((enumItemDef != null) && (string.IsNullOrEmpty(enumItemDef.IncludeIf) || _device.IsFeatureSetMatch(enumItemDef.IncludeIf)))
                                        {
                                            if (_definition != null)
                                            {
                                            // A child with no value throws inside the read
                                            // callback; otherwise SetUnitValue replaces the raw
                                            // string with a value typed by the variable's data
                                            // type, and the item holds that typed value.
                                            unitValue = enumItemDef.Value;
                                            if (unitValue == null)
                                                { throw new ArgumentNullException("unitValue"); }
                                            SetUnitValue(_definition.DataType, enumItemDef.Value, out unitValue);
                                            if (!string.IsNullOrEmpty(enumItemDef.SpecialEnumName))
                                            {
                                                //Here we are appending the special name with the parameter for read command. This helps reducing additional read call for special name.
                                                itemsToRead.Add(new ReadSpecifier(enumItemDef.SpecialEnumName));
                                                specialNames.Add(new ReadSpecifier(enumItemDef.SpecialEnumName));
                                            //Reading Special enum name separately.
                                            //Ex : drumserial.
                                                _device.Read(new OperationContext() { OperationMode = _operationMode }, new DpiList<ReadSpecifier>(itemsToRead), (readCompleted) =>
                                                {
                                                    if ((_device != null) && (readCompleted != null))
                                                    {
                                                        foreach (var spName in specialNames.Where(s => s.Name.Equals(enumItemDef.SpecialEnumName)))
                                                        {
                                                            if (_enumerationDefinition == null)
                                                            {
                                                                _Log.Error("BindableSpecialEnumVariable :: ReadAsync : EnumerationDefinition is Null", LogType.FileOnly);
                                                                return;
                                                            }
                                                            // The item definition is looked up by the special
                                                            // name; if none matches, or the definition was
                                                            // cleared, the callback ends without adding
                                                            // anything.
                                                            var enumDef = _enumerationDefinition.GetItemMatchingName(spName.Name);
                                                            if (enumDef == null)
                                                            {
                                                                return;
                                                            }
                                                            if (readResponse != null)
                                                            {
                                                            // Both the special name's result and the item's own
                                                            // result must be present; the special name's value
                                                            // becomes the text, and the item's result only has
                                                            // to be non-null.
                                                            var specialNameResult = readCompleted.Find(r => r.Name.Equals(enumDef.SpecialEnumName));
                                                                if (specialNameResult != null)
                                                                {
                                                                    var specialNameValue = specialNameResult.GetValue();
                                                                    var enumItemResult = readCompleted.Find(r => r.Name.Equals(enumDef.Name));
                                                                    if ((enumItemResult == null) || (enumItemResult.GetValue() == null))
                                                                    {
                                                                        _Log.Error("BindableSpecialEnumVariable::RefreshEnumItems:Read Response Resultcollection value is Null", LogType.FileOnly);
                                                                        return;
                                                                    }
                                                                    if (specialNameValue != null)
                                                                    {
                                                                        itemText = specialNameValue.ToString();
                                                                        // PrefixLabel is used as it stands, not localized: a
                                                                        // prefix Drum and a read value 42 give Drum 42.
                                                                        if (!string.IsNullOrEmpty(enumDef.PrefixLabel))
                                                                        {
                                                                            itemText = string.Format("{0} {1}", enumDef.PrefixLabel, itemText);
                                                                        }
                                                                        // unitValue is declared inside the loop body, so
                                                                        // this is the typed value of the item that started
                                                                        // this read.
                                                                        EnumItem enumItem = new EnumItem(enumDef.Name, unitValue, itemText, _Log);
                                                                        AddEnumItem(enumItem);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }, null, null);
                                            }
                                            else
                                            {
                                                // A missing resource provider ends the whole outer
                                                // callback, so later items and the write-back are
                                                // skipped as well.
                                                if (_resourceProvider == null)
                                                {
                                                    _Log.Error("BindableSpecialEnumVariable::RefreshEnumItems:Resource Provider is Null", LogType.FileOnly);
                                                    return;
                                                }
                                                itemText = _resourceProvider.GetString(enumItemDef.Label);
                                                if (!string.IsNullOrEmpty(enumItemDef.PrefixLabel))
                                                {
                                                    // The prefix is joined with a space, unlike the base
                                                    // class, which localizes the prefix and uses the
                                                    // definition's delimiter.
                                                    itemText = string.Format("{0} {1}", enumItemDef.PrefixLabel, itemText);
                                                }
                                                EnumItem item = new EnumItem(enumItemDef.Name, unitValue, itemText, _Log);
                                                AddEnumItem(item);
                                            }
                                        }
                                    }
                                }
                    // Writes the remembered value back once the loop has added the label items and
                    // started the special-name reads; nothing is written if the device
                    // configuration has no definition for that variable.
                    if (!string.IsNullOrEmpty(_enumerationDefinition.RememberableItem))
                    {
                        DpiList<WriteSpecifier> writeList = new DpiList<WriteSpecifier>();
                        VariableDefinition writeDef = _device.FDADeviceConfiguration.GetVariableDefinition(_enumerationDefinition.RememberableItem);

                        if (writeDef == null)
                        {
                            return;
                        }

                        // The read value is wrapped in a DataValue of the type named by that
                        // variable's own definition, not by the enumerated item's type.
                        DataValue writeValue = DataValue.GetDataValue(DPIUtility.GetDataType(writeDef.DataType), rememberableItemValue);

                        writeList.Add(new WriteSpecifier(_enumerationDefinition.RememberableItem, writeValue));
                        // The write's response is ignored.
                        _device.Write(new OperationContext() { OperationMode = _operationMode }, writeList, (writeResponse) =>
                        {
                        }, null, null);

                    }
                            }
                }, null, null);
            }

            // Runs when the outer Read call returns and sees only the items added by then; a
            // current item that is not in the list is dropped.
            if ((CurrentEnumDataValue != null) && (!Enumeration.Contains(CurrentEnumDataValue)))
            {
                CurrentEnumDataValue = null;
            }
         
        }
    }
}
