/*
 * A window reached through a lazily created shared instance; its one action opens the desktop note
 * window as an owned child of this window.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalteLor
{
    /// <summary>
    /// ControlDesk.xaml 的交互逻辑
    /// </summary>
    public partial class ControlDesk : Window
    {
        public static ControlDesk _instance = null;

        public ControlDesk()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Builds the window on the first call and returns that same object on later calls.
        /// </summary>
        public static ControlDesk GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ControlDesk();
            }
            return _instance;
        }
        #region 手绘工具栏

        /// <summary>
        /// 显示桌面便签
        /// </summary>
        public void ShowDesktopNote()
        {
            // Runs the note window's touch handler with null sender and arguments before showing
            // it.
            ControlDesktopNotes.GetInstance().SelectImg_TouchDown(null,null);
            // In WPF an owned window stays above its owner and is minimized and closed with it.
            ControlDesktopNotes.GetInstance().Owner = this;
            ControlDesktopNotes.GetInstance().Show();
        }
        #endregion
    }
}
