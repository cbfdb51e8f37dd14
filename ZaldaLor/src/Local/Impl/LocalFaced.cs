/*
 * Start stores the handler and subscribes six of its methods to a new UdpSocket's events: exit,
 * writable, unwritable, move, show and hide menu bar. The socket then forwards those events to the
 * handler. A null handler leaves nothing subscribed. The socket is kept only in a local variable.
 */
using ZaldaLor.Local.UDP.Util;

namespace ZaldaLor.Local.Impl
{
    internal class LocalFaced : ILocalFaced
    {
        private ILocalHandle handle = null;
        public void Start(ILocalHandle handle)
        {
            if (null == handle)
            {
                return;
            }
            this.handle = handle;

            UdpSocket us = new UdpSocket();
            us.exitWeLinkEvent += this.handle.OnExit;
            us.setWritableEvent += this.handle.SetWriteAble;
            us.setUnwritableEvent += this.handle.SetUnWriteAble;
            us.setMenubarEvent += this.handle.MoveMenubar;
            us.showMenubarEvent += this.handle.ShowMenubar;
            us.hiddenMenubarEvent += this.handle.HiddenMenubar;
        }
    }
}
