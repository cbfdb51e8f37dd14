/*
 * Bundles one placed picture: its centre point, the Image element that shows it, the BitmapImage
 * behind it, and a transform matrix that starts as identity. The class only stores these, and its
 * properties read and write the fields directly with no checks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ZalvaLor
{
    /// <summary>
    /// 贴图
    /// </summary>
    public class ImgClass
    {
        Point center;
        Image img;
        BitmapImage bi;

        /// <summary>
        /// The picture's transform when an undo record was taken; drawing the record puts it back.
        /// </summary>
        public System.Windows.Media.Matrix imgMatrix = System.Windows.Media.Matrix.Identity;

        public Point Center
        {
            get
            {
                return center;
            }

            set
            {
                center = value;
            }
        }

        public Image Img
        {
            get
            {
                return img;
            }

            set
            {
                img = value;
            }
        }

        public BitmapImage Bi
        {
            get
            {
                return bi;
            }

            set
            {
                bi = value;
            }
        }

        /// <summary>
        /// Starts with a zero point and new empty Image and BitmapImage objects, so none of the
        /// references is null.
        /// </summary>
        public ImgClass()
        {
            center = new Point();
            img = new Image();
            bi = new BitmapImage();
        }

        /// <summary>
        /// Keeps the passed Image and BitmapImage references as given, null included.
        /// </summary>
        public ImgClass(Point p, Image i, BitmapImage b)
        {
            center = p;
            img = i;
            bi = b;
        }
    }
}
