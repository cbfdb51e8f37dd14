/*
 * A toast window kept as one static instance, whose border width is fixed when it is created (300
 * by default).
 */
using System.Windows; 

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// MessageToast.xaml 的交互逻辑
    /// </summary>
    public partial class MessageToast : Window
    {
        // Store the singleton.
        public static MessageToast _instance = null;

        public MessageToast()
        {
            InitializeComponent();
            this.border.Width = 300;
        }
        public MessageToast(int width)
        {
            InitializeComponent();
            this.border.Width = width;
        }
        public static MessageToast GetInstance()
        {
            if (_instance == null)
            {
                _instance = new MessageToast();
            }
            return _instance;
        }

        /// <summary>
        /// The width only takes effect when no instance exists. After GetInstance(), a call to
        /// GetInstance(500) returns the existing 300-wide toast unchanged.
        /// </summary>
        public static MessageToast GetInstance(int width)
        {
            if (_instance == null)
            {
                _instance = new MessageToast(width);
            }
            return _instance;
        }

        /// <summary>
        /// This lets callers test for a live toast without creating one, which GetInstance would
        /// do.
        /// </summary>
        public static bool Exist()
        {
            if (_instance == null)
                return false;
            return true;
        }

        // The window is closed; remove singleton access.
        private void Window_Closed(object sender, System.EventArgs e)
        {
            _instance = null;
        }
    }
}
