/*
 * Implements ILocalHandle against the main window and ink canvas it is given, so that outside
 * callers can control the window and the writing state. Window-related calls are wrapped in
 * UIUtil.OnDispatcher and each one forwards to a single window member or property. The
 * write-permission calls only toggle the shared ConfigUtil.IsWriteAble flag. Nothing here reads
 * the canvas after construction.
 */
using ZaldaLor.Local;
using ZalvaLor;
using ZalvaLor.Util;
using JalteLor.Util;
namespace JalteLor.Class
{
    class LocalHandle : ILocalHandle
    {
        // 窗口
        private MainWindow window;
        // 画板
        private GardeFenInkCanvas canvas;
        /// <summary>
        /// Stores both references as given; only OnExit checks window for null, and every other
        /// window call assumes it is set.
        /// </summary>
        public LocalHandle(MainWindow window, GardeFenInkCanvas canvas)
        {
            this.window = window;
            this.canvas = canvas;
        }

        /// <summary>
        /// 退出程序
        /// </summary>
        /// <param name="clearStrokeFlag"></param>
        public void OnExit(bool clearStrokeFlag)
        {
            if (this.window != null)
            {
                // Closing goes through the dispatcher like every window call in this class; when
                // window is null, OnExit does nothing.
                UIUtil.OnDispatcher(() =>
                {
                    this.window.Close();
                });
            }
        }
        /// <summary>
        /// 老师设置学生可以进行写写画画
        /// </summary>
        public void SetWriteAble(string userName)
        {
            // The flag is global in ConfigUtil, so it changes whatever is named in userName.
            ConfigUtil.IsWriteAble = true;
        }

        /// <summary>
        /// 老师设置学生不写写画画
        /// </summary>
        public void SetUnWriteAble(string userName)
        {
            ConfigUtil.IsWriteAble = false;
        }

        /// <summary>
        /// 移动工具栏
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void MoveMenubar(int left, int top, int width, int height)
        {
            UIUtil.OnDispatcher(() =>
            {
                this.window.ResetLocationForUcMenuBarGrid(left, top, width, height);
            });
        }

        /// <summary>
        /// 隐藏工具栏
        /// </summary>
        public void HiddenMenubar()
        {
            UIUtil.OnDispatcher(() =>
            {
                this.window.hiddenUcMenuBarGrid();
            });
        }

        /// <summary>
        /// 显示工具栏
        /// </summary>
        public void ShowMenubar()
        {
            UIUtil.OnDispatcher(() =>
            {
                this.window.showUcMenuBarGrid();
            });
        }

        /// <summary>
        /// 重置窗口大小
        /// </summary>
        public void resizeWindow(int left, int top, int width, int height)
        {
            // Only width and height are applied here; left and top take no effect, and position is
            // set through moveWindow instead.
            UIUtil.OnDispatcher(() =>
            {
                this.window.Width = width;
                this.window.Height = height;
            });
        }

        // 移动窗口推荐方法
        public void moveWindow(int left, int top, int width, int height)
        {
            // Only left and top are applied, so the window keeps its current size.
            UIUtil.OnDispatcher(() =>
            {
                this.window.Left = left;
                this.window.Top = top;
            });
        }

        public void LoadStroke()
        {
            UIUtil.OnDispatcher(() =>
            {
                // Stroke loading itself is done by the window's LoadRemoteStroke; this method only
                // schedules it through the dispatcher.
                this.window.LoadRemoteStroke();
            });
        }
    }
}
