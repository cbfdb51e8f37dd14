/*
 * Takes callbacks through ILocalHandle and turns each one into an action on the main window or on
 * the shared write flag. Every action runs inside UIUtil.OnDispatcher rather than directly in the
 * caller.
 */
using ZaldaLor.Local;
using ZalvaLor;
using ZalvaLor.Util;
using JalteLor.Util;

namespace JalteLor.Class
{
    class LocalHandle : ILocalHandle
    {
        private MainWindow window;
        private GardeFenInkCanvas canvas;
        /// <summary>
        /// Each menubar method uses the stored window reference as it is; only OnExit checks it for
        /// null.
        /// </summary>
        public LocalHandle(MainWindow window, GardeFenInkCanvas canvas)
        {
            this.window = window;
            this.canvas = canvas;
        }

        /// <summary>
        /// A null window makes this a no-op.
        /// </summary>
        public void OnExit(bool clearStrokeFlag)
        {
            if (null != window)
            {
                UIUtil.OnDispatcher(() =>
                {
                    window.Close();
                });
            }
        }

        /// <summary>
        /// ConfigUtil.IsWriteAble is one global flag, not a per-user setting; userName is not read
        /// here.
        /// </summary>
        public void SetWriteAble(string userName)
        {
            UIUtil.OnDispatcher(() =>
            {
                ConfigUtil.IsWriteAble = true;
            });
        }

        public void SetUnWriteAble(string userName)
        {
            UIUtil.OnDispatcher(() => 
            {
                ConfigUtil.IsWriteAble = false;
            });
        }

        /// <summary>
        /// Passes the rectangle unchanged to the window, which repositions the menu bar grid.
        /// </summary>
        public void MoveMenubar(int left, int top, int width, int height)
        {
            UIUtil.OnDispatcher(() => 
            {
                window.ResetLocationForUcMenuBarGrid(left, top, width, height);
            });
        }

        public void HiddenMenubar()
        {
            UIUtil.OnDispatcher(() => 
            {
                window.hiddenUcMenuBarGrid();
            });
        }

        public void ShowMenubar()
        {
            UIUtil.OnDispatcher(() => 
            {
                window.showUcMenuBarGrid();
            });
        }
    }
}
