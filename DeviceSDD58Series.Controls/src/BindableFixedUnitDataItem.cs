/*
 * Keeps the localized string of its definition's label as this data item's value and formatted
 * text. The constructor, a culture change and text formatting each look the label up again through
 * the resource provider, so switching culture replaces both the value and the text. When the
 * definition or the provider is missing, each of them returns early and leaves the current value
 * or text as it was.
 */
using uDPI.Common;
using uDPI.Data;
using uDPI.Data.Commands;
using uDPI.DataTypes;
using uDPI.Device;
using uDPI.Core;
using uDPI.Log;
using uDPI.Localization;
using uDPI.Delegates;

namespace DeviceSDD58Series.Controls
{
    public class BindableFixedUnitDataItem : DataItem
    {
        public BindableFixedUnitDataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger, OperationMode mode)
            : base(dataItemDefinition, device, stringProvider, logger, mode)
        {
            if ((stringProvider == null) || (dataItemDefinition == null))
            {
                _Log.Error("BindableFixedUnitDataItem :: ResourceProvider is Null.",LogType.FileOnly);
                return;
            }
            Value = stringProvider.GetString(dataItemDefinition.Label);
        }

        public override void OnCultureChanged(string culture)
        {
            if ((_definition == null) || (_resourceProvider == null))
            {
                return;

            }
            Value = _resourceProvider.GetString(_definition.Label);
        }

        public override void GetFormatedText()
        {
            if ((_definition == null) || (_resourceProvider == null))
            {
                return;
            }
            _text = _resourceProvider.GetString(_definition.Label);
        }
    }
}
