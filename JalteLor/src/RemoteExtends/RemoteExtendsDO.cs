/*
 * Holds only the command name, serialized as "cmd", so incoming JSON can be checked for its
 * command before it is read as a fuller type.
 */
using Newtonsoft.Json;

namespace JalteLor.RemoteExtends
{
    /// <summary>
    /// 远程扩展命令对象，含课程号，service自行解析 
    /// </summary>
    [System.Serializable()]
    public class RemoteExtendsDO
    {
        private string cmd;

        /// <summary>
        ///命令类型
        /// </summary>
        [JsonProperty(PropertyName = "cmd")]
        public string Cmd { get => cmd; set => cmd = value; }

    }
}
