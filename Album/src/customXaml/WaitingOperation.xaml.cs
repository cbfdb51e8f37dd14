/*
 * Modal-style waiting window that shows a message and closes either from its exit button or from a
 * call to ExitWindow.
 */
namespace Album.customXaml
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    /// <summary>
    /// WaitingOperation.xaml 的交互逻辑
    /// </summary>
    public partial class WaitingOperation : Window
    {
        public WaitingOperation()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 设置等待窗口的提示语句
        /// </summary>
        /// <param name="Message">提示语句</param>
        public WaitingOperation(string Message)
            : this()
        {
            tb1.Text = Message;
        }
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(
               (Action)(() =>
               {
                   this.Close();
               })
            );
        }
        /// <summary>
        /// 关闭等待窗口
        /// </summary>
        public void ExitWindow()
        {
            // The close is queued with BeginInvoke on the window's dispatcher, so ExitWindow can
            // be called from a worker thread. It returns before the window has actually closed.
            this.Dispatcher.BeginInvoke(
               (Action)(() =>
               {
                   this.Close();
               })
            );
        }
    }
}
