/*
 * Model name strings that the image mediators compare with the device's Model_data value.
 */
namespace DeviceSDD58Series.BL
{
    internal struct SwitchDeviceModel
    {
        public const string SDModel = "SD-D58";
        public const string NPModel = "SD-D58(NP)";
        public const string SPModel = "SD-D58(SP)";
        public const string GHModel = "SD-D58(GH)";
    }
}
