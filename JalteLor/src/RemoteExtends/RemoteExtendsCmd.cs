/*
 * Holds the command codes; StartProcess, with value 0, is the only member.
 */
namespace JalteLor.RemoteExtends
{
    /// <summary>
    /// 为解析Remote数据包扩展的指令
    /// </summary>
    public enum RemoteExtendsCmd
    {
        StartProcess = 0,
    }
}
