/*
 * Returns the device identifier reported by Unity's SystemInfo, unchanged.
 */
using UnityEngine;

namespace Assets.PeltaLor.utils
{
    public class DeviceUtils
    {
        public static string GetUuid() {
            return SystemInfo.deviceUniqueIdentifier;
        }
    }

}
