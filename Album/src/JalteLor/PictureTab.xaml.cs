/*
 * Shows a name in its label and keeps a file path and a checked state. A mouse press on its panel
 * raises selectClick with the tab itself, so a listener can tell which tab was chosen.
 */
using System;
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
        public delegate void DRIVERSELECT(Object sender,PictureTab d);
        /// <summary>
        /// Raised from StackPanel_MouseDown. The second argument is the pressed tab.
        /// </summary>
        public event DRIVERSELECT selectClick;
        String name;
        Boolean isChecked;
        String filePath;

        public PictureTab()
        {
            InitializeComponent();
        }
        public void setName(String name)
        {
            this.name = name;
            this.tabName.Text = name;
        }
        public String getName()
        {
            return this.name;
        }
        /// <summary>
        /// When checked, the underline element is shown and the label is at full opacity. When
        /// unchecked, the underline is hidden but keeps its layout space, and the label dims to
        /// 0.6.
        /// </summary>
        public void setChecked(Boolean isChecked)
        {

            this.isChecked = isChecked;
            if (isChecked)
            {
                this.lineTb.Visibility = Visibility.Visible;
                this.tabName.Opacity = 1;
            }
            else
            {
                this.lineTb.Visibility = Visibility.Hidden;
                this.tabName.Opacity = 0.6;
            }
            
        }
        public Boolean getChecked()
        {
                return this.isChecked;
        }
        public void setFilePath(String filePath)
        {
                this.filePath = filePath;
        }
        public String getFilePath()
        {
            return this.filePath;
        }

        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            selectClick(sender, this);
        }
    }
}
