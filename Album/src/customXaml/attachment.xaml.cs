/*
 * Holds a file path set and read through setFilePath and getFilePath, and raises deleteClick with
 * itself when its delete element receives a mouse-button event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Album.customXaml
{
    /// <summary>
    /// attachment.xaml 的交互逻辑
    /// </summary>
    public partial class Attachment : UserControl
    {
        /// <summary>
        /// Handlers get an ImgAttach and the Attachment; this control always passes null for the
        /// ImgAttach.
        /// </summary>
        public delegate void DELETECLICK(ImgAttach img , Attachment file);

        public event DELETECLICK deleteClick;

        private string filePath;

        public Attachment()
        {
            InitializeComponent();
        }

        private void deleteAttachedClick(object sender, MouseButtonEventArgs e)
        {
            this.deleteClick.Invoke(null , this);
        }

        public void setFilePath(string filePath)
        {
            this.filePath = filePath;
        }

        public string getFilePath()
        {
            return this.filePath;
        }
    }
}
