// Stand-in for the maker's framework: uDPI.Delegates (callback and event delegate types).
using uDPI.DataTypes;

namespace uDPI.Delegates
{
    public delegate void FormattersReadCompleteDelegate();
    public delegate void FeaturesReadCompleteDelegate();
    public delegate void DeviceReadCallback(DpiList<ReadResult> results);
    public delegate void DeviceWriteCallback(DpiList<WriteResult> results);
    public delegate void ShowPopupDelegate(string popupName);
    public delegate void ShowMethodDelegate(string methodName);
    public delegate void CancelEventHandler();
}
