/*
 * Declares a callback contract with one method that takes a message string and a port number, for
 * implementers to send the message to that port.
 */
using System.Security;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Drawing.Imaging;


using System.Drawing.Drawing2D;
using Common;

using ZalvaLor;
using JalteLor.Util;


namespace JalteLor.ToastXaml 
{
    public interface IMailShareCallback
    {
        /// <summary>
        /// send msg
        /// </summary>
        /// <param name="msg">msg</param>
        /// <param name="port">port</param>
        void sendMsg(string msg, int port);
    }

}
