/*
 * Shows the policy window defined in the matching XAML, and its cancel button just closes it.
 */
using System.Windows;
using System.Windows.Controls;
using Album.util;


namespace Album
{
    /// <summary>
    /// Interaction logic for PolicyWindow.xaml
    /// </summary>
    public partial class PolicyWindow : Window
    {
        public PolicyWindow()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
