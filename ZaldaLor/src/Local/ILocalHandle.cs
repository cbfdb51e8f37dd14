using Common;

namespace ZaldaLor.Local
{
    /// <summary>
    /// Callbacks matching the UDP command events; implementations may run on the listener thread,
    /// not the UI thread.
    /// </summary>
    public interface ILocalHandle
    {
        /// <summary>
        /// 退出连接白板
        /// </summary>
        void OnExit(bool clearStrokeFlag);
        /// <summary>
        /// 设置指定userId可写
        /// </summary>
        /// <param name="userName"></param>
        void SetWriteAble(string userName);
        /// <summary>
        /// 设置白板不可写
        /// </summary>
        /// <param name="userName"></param>
        void SetUnWriteAble(string userName);

        /// <summary>
        /// Screen rectangle for the menu bar as given in the command, with no validation.
        /// </summary>
        void MoveMenubar(int left, int top, int width, int high);

        void HiddenMenubar();

        void ShowMenubar();
        
    }
}
