/*
 * Shows an attached image with a delete button and keeps the attached file's path, which callers
 * set and read through the two accessor methods.
 */
namespace Album.customXaml
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Microsoft.Win32;
    using Album.util;

    /// <summary>
    /// ImgAttach.xaml 的交互逻辑
    /// </summary>
    public partial class ImgAttach : UserControl
    {
        public delegate void DELETECLICK(ImgAttach img, Attachment file);
        public event DELETECLICK deleteClick;
        private string filePath;
        public ImgAttach()
        {
            InitializeComponent();
        }
        private void deleteAttachedClick(object sender, MouseButtonEventArgs e)
        {
            // Raises the delete event with this control and a null attachment, so handlers must
            // identify the file through the control.
            deleteClick(this, null);
        }
        public void setFilePath(string filePath)
        {
            this.filePath = filePath;
        }
        public string getFilePath()
        {
            return filePath;
        }
    }
}
