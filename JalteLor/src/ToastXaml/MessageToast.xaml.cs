/*
 * Keeps one toast window at a time. Its border width is set when it is created: 300 by default, or
 * the width given. GetInstance(width) applies the width only when it creates the window, and
 * returns any open toast unchanged. Window_Closed clears _instance so the next call builds a new
 * toast.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// MessageToast.xaml 的交互逻辑
    /// </summary>
    public partial class MessageToast : Window
    {
        public static MessageToast _instance = null;

        private int width;

        public MessageToast()
        {
            InitializeComponent();
            border.Width = 300;
        }
        public MessageToast(int width)
        {
            InitializeComponent();
            border.Width = width;

        }

        public static MessageToast GetInstance()
        {
            if (_instance == null)
            {
                _instance = new MessageToast();
            }
            return _instance;
        }
        public static MessageToast GetInstance(int width)
        {
            if (_instance == null)
            {
                _instance = new MessageToast(width);
            }
            return _instance;
        }
        public static bool Exist()
        {
            if (null == _instance)
                return false;
            else
                return true;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _instance = null;
        }
    }
}
