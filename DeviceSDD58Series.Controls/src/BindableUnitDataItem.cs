/*
 * Formats its text as the base data item does, but only once it has a value; while the value is
 * null, the formatted text is left unchanged.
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
    public class BindableUnitDataItem : DataItem
    {
        public BindableUnitDataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger, OperationMode mode)
            : base(dataItemDefinition, device, stringProvider, logger, mode)
        {
            _Log = logger;
        }

        public override void GetFormatedText()
        {
            if (Value == null)
            {
                return;
            }
            base.GetFormatedText();
        }
    }
}
