/*
 * A message window whose OK click closes it, with a static flag that callers set and query to know
 * whether a box is showing.
 */
using System.Windows;
using System.Windows.Input;

namespace JalteLor.HiUserControl
{
    /// <summary>
    /// UCMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class UCMessageBox : Window
    {
        /// <summary>
        /// Static, so one flag is shared by every instance: SetRunning raises it and CloseThis
        /// clears it before closing.
        /// </summary>
        static bool RunningFlag = false;
        public UCMessageBox()
        {
            InitializeComponent();
        }
        private void OK_Click(object sender, MouseButtonEventArgs e)
        {
            this.CloseThis();
        }
        public void SetRunning()
        {
            RunningFlag = true;
        }
        public bool isRunning()
        {
            return RunningFlag;
        }
        public void CloseThis()
        {
            RunningFlag = false;
            this.Close();
        }
    }
}
