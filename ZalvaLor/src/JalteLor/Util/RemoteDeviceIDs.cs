/*
 * Gives each device MAC string an int id equal to 1000 plus the absolute hash of the string. The
 * id is created on the first lookup and cached in a HiMap, so later lookups return the same id.
 */
using System;

namespace JalteLor.Util
{
    /// <summary>
    /// 存储远程设备的DeviceId
    /// </summary>
    class RemoteDeviceIDs
    {

        private const int REMOTE_DEVICE_ID = 1000;
        private static readonly ZalvaLor.Util.HiMap<string, int> REMOTE_DEVICES_IDS = new ZalvaLor.Util.HiMap<string, int>(REMOTE_DEVICE_ID, CreateRemoteDeviceId);

        public static int GetRemoteDeviceId(string mac)
        {
            return REMOTE_DEVICES_IDS.GetValue(mac);
        }

        private static int CreateRemoteDeviceId(string mac)
        {
            int hashCode = mac.GetHashCode();
            return REMOTE_DEVICE_ID + Math.Abs(hashCode);
        }
    }
}
