/*
 * Shows a message in a window and reports the user's choice through the sure and cancel events,
 * raised by the two touch-up handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Album.customXaml
{
    /// <summary>
    /// DialogYesOrNo.xaml 的交互逻辑
    /// </summary>
    public partial class DialogYesOrNo : Window
    {
        public delegate void SUREORCANCLE();

        public event SUREORCANCLE sure;

        public event SUREORCANCLE cancel;

        public  DialogYesOrNo() 
        {
            InitializeComponent();
        }

        /// <summary>
        /// Writes the message before calling the inherited Window.Show, which returns at once
        /// without waiting for a choice.
        /// </summary>
        public void Show(string message)
        {
            this.t1.Text = message;
            Show();
        }

        private void Sure_TouchUp(object sender, TouchEventArgs e)
        {
            this.sure();
        }

        private void Cancle_TouchUp(object sender, TouchEventArgs e)
        {
            this.cancel();
        }
    }
}
