/*
 * A tab header that shows a name and stores a file path for its owner. When checked, it shows an
 * underline and full-opacity text; when unchecked, it hides the line and dims the text to 0.6.
 * Clicking raises selectClick with the tab itself, and the tab never checks itself, so the handler
 * decides which tab to mark.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalteLor
{
    /// <summary>
    /// PictureTab.xaml 的交互逻辑
    /// </summary>
    public partial class PictureTab : UserControl
    {
        public delegate void DRIVERSELECT(object sender, PictureTab d);
        public event DRIVERSELECT selectClick;
        private string name;
        private bool isChecked;
        private string filePath;

        public PictureTab()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the field and the visible label in step.
        /// </summary>
        public void setName(string name)
        {
            this.name = name;
            tabName.Text = name;
        }

        public string getName()
        {
            return name;
        }

        public void setChecked(bool isChecked)
        {
            this.isChecked = isChecked;
            if (isChecked)
            {
                this.lineTb.Visibility = Visibility.Visible;
                this.tabName.Opacity = 1;
            }
            else
            {
                // Hidden, not Collapsed, keeps the underline's space, so the text does not move
                // when the state changes.
                this.lineTb.Visibility = Visibility.Hidden;
                this.tabName.Opacity = 0.6;
            }
        }

        public bool getChecked()
        {
            return isChecked;
        }

        public void setFilePath(string filePath)
        {
            this.filePath = filePath;
        }

        public string getFilePath()
        {
            return filePath;
        }

        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.selectClick(sender, this);
        }
    }
}
