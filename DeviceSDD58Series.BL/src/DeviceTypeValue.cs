/*
 * Integer device type codes, one named for AC and one for DC.
 */
namespace DeviceSDD58Series.BL
{
    public class DeviceTypeValue
    {
        public const int ACDeviceType = 0xE306;
        public const int DCDeviceType = 0xE2E8;
    }
}
