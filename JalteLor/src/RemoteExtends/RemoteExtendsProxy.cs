/*
 * Converts start-process commands to and from JSON. Parsing reads only cmd first and deserializes
 * the full ProcessStartDO only when cmd equals StartProcess; it returns null for blank text or
 * other commands.
 */
using Newtonsoft.Json;

namespace JalteLor.RemoteExtends
{
    class RemoteExtendsProxy
    {

        public static string Build(ProcessStartDO extends)
        {
            if (null == extends)
            {
                // An empty string is what Parse treats as no command.
                return "";
            }
            return JsonConvert.SerializeObject(extends);
        }

        public static ProcessStartDO Parse(string exends)
        {
            if (string.IsNullOrWhiteSpace(exends))
            {
                return null;
            }
            RemoteExtendsDO remoteDO = JsonConvert.DeserializeObject<RemoteExtendsDO>(exends);
            if (null == remoteDO)
            {
                return null;
            }
            if (!string.Equals(remoteDO.Cmd, RemoteExtendsCmd.StartProcess.ToString()))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<ProcessStartDO>(exends);
        }

    }
}
