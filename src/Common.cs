using System;

namespace ASCOM.ZENRILIA
{
    /// <summary>
    /// Settings shared by the driver, the setup dialog and the fast-setting window. A change made
    /// in the fast-setting window sets FastSettingChanged, and the next CCDTemperature poll saves
    /// it to the Profile.
    /// </summary>
    public static class Common
    {
        public static byte C_Gain = 0;
        public static byte C_Offset = 0;
        public static byte C_ReadoutSpeed = 0;
        public static bool FastSettingChanged = false;
    }
}
