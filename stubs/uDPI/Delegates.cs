// Stand-in for the maker's framework: uDPI.Delegates (callback and event delegate types).
using uDPI.DataTypes;

namespace uDPI.Delegates
{
    public delegate void FormattersReadCompleteDelegate();
    public delegate void FeaturesReadCompleteDelegate();
    public delegate void DeviceReadCallback(DpiList<ReadResult> results);
}
