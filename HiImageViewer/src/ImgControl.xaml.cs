using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace HiImageViewer
{
    /// <summary>
    /// Thumbnail of one picture in the strip: imgBtn takes the tap, dock is the frame shown around
    /// the current picture, imgBtnBg shows the thumbnail once it has been loaded.
    /// </summary>
    public partial class ImgControl : UserControl
    {
        private string imgSource;
        private bool uiFinish = false;

        public ImgControl()
        {
            InitializeComponent();
        }

        /// <summary>Sets the picture's path; the thumbnail itself is loaded later.</summary>
        public void setImgSource(string path)
        {
            imgSource = path;
        }

        public string getImgSource()
        {
            return imgSource;
        }

        /// <summary>Whether the thumbnail has been shown.</summary>
        public bool getUiFinish()
        {
            return uiFinish;
        }

        public void setUiFinish(bool finish)
        {
            uiFinish = finish;
        }

        /// <summary>Shows the given image as the thumbnail; may be called from a loader thread.</summary>
        public void setBitmapImage(BitmapImage image)
        {
            if (image.CanFreeze) image.Freeze();
            Dispatcher.Invoke(() => imgBtnBg.Source = image);
        }
    }
}
