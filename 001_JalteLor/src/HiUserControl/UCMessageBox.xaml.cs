/*
 * A window whose running flag is static, so it is shared by every instance. SetRunning sets the
 * flag, and CloseThis, which the OK mouse handler calls, clears it and closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace JalteLor.HiUserControl
{
	/// <summary>
	/// UCMessageBox.xaml 的交互逻辑
	/// </summary>
	public partial class UCMessageBox : Window
	{
        public UCMessageBox()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 关闭窗口按扭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OK_Click(object sender, MouseButtonEventArgs e)
        {
            CloseThis();
        }

        private static bool RunningFlag = false;
        public void  SetRunning()
        {
            RunningFlag = true;
        }
        public bool isRunning()
        {
            return RunningFlag;
        }
        //关闭窗口
        public void CloseThis()
        {
            RunningFlag = false;
            this.Close();
        }
    }
}
