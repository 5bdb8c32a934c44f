/*
 * Extends the enumerated data item with a private, lazily filled collection of bindable data items
 * that the device creates by name. A name already in the collection returns its cached item;
 * otherwise the device is asked to create one, which is added to the collection before it is
 * returned. The collection is disposed and dropped when this item is disposed.
 */
using uDPI.Common;
using uDPI.Data;
using uDPI.Device;
using uDPI.Localization;
using uDPI.Log;

namespace DeviceSDD58Series.Controls
{
    public class BindablePvDataItem : EnumDataItem
    {
        private DataItemCollection _BindableItemCollection;

        public BindablePvDataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger, OperationMode mode) 
            : base(dataItemDefinition, device, stringProvider, logger, mode)
        {
            _BindableItemCollection = new DataItemCollection();
        }

        private DataItem GetOrCreateBindableDataItem(string dataItemName)
        {
            DataItem dataItem = null;
            // The collection is null after Dispose, so it is built again here rather than
            // dereferenced.
            if (_BindableItemCollection == null)
            {
                _BindableItemCollection = new DataItemCollection();
            }
            if (_BindableItemCollection.Contains(dataItemName))
            {
                dataItem = _BindableItemCollection.Contains(dataItemName) ? _BindableItemCollection[dataItemName] as DataItem : null;
            }
            else
            {
                // Without a device nothing is created or cached, and null is returned to the
                // caller.
                if (_device == null)
                {
                    _Log.Error("BindablePVDataItem :: GetOrCreateBindableDataItem : Device is Null.",LogType.FileOnly);
                    return dataItem;
                }
                dataItem = _device.CreateBindableDataItem(dataItemName, _operationMode) as DataItem;
                _BindableItemCollection.Add(dataItem);
            }
            return dataItem;
        }

        public override void SetValue(object value)
        {
            base.SetValue(value);
        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing) && (_BindableItemCollection != null))
            {
                _BindableItemCollection.Dispose();
                _BindableItemCollection = null;
            }
            base.Dispose(disposing);
        }
    }
}
