/*
 * Shows a message and raises sure or cancle when the matching button is touched. The dialog does
 * not close itself, and both events need a handler before any touch, since raising an event with
 * none throws.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Album.customXaml
{
    /// <summary>
    /// Interaction logic for CommonDialog.xaml
    /// </summary>
    public partial class CommonDialog
    {
        public event SURE sure;
        public event CANCLECLICK cancle;
        public CommonDialog(string s)
        {
            InitializeComponent();
            this.conmmonName.Text = s;
        }
     
        private void cancle_Click(object sender, TouchEventArgs e)
        {
            this.cancle();
        }
        private void sure_Click(object sender, TouchEventArgs e)
        {
            this.sure();
        }
           
        public delegate void SURE();
        public delegate void CANCLECLICK();
            
    }
}
