/*
 * A selectable tile that shows an image and a name and also carries a file path and a local flag
 * for whoever fills it. Setting the image or the name stores the value and updates the matching
 * XAML element at once, while setSelect switches the highlight border and background. A mouse
 * press on the view raises selectClick with this tile, which leaves it to the handler to decide
 * which tile ends up selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Album.customXaml
{
    /// <summary>
    /// DriverItem.xaml 的交互逻辑
    /// </summary>
    public partial class DriverItem : UserControl
    {
        private string imgSource;
        private string name;
        private string filePath;

        /// <summary>
        /// Handlers receive the original sender and the tile itself, so one handler can serve many
        /// tiles.
        /// </summary>
        public delegate void DRIVERSELECT(object sender, DriverItem d);//usercontrol的委托 
        public event DRIVERSELECT selectClick;

        private bool isSelect = false;
        private bool isLocal = false;
        public DriverItem()
        {
            InitializeComponent();
        }


        public void setImgSource(string imgSource) {
            this.imgSource = imgSource;
            // RelativeOrAbsolute accepts both relative paths and full URIs, and a string that is
            // not a valid URI throws from the Uri constructor.
            driverImage.Source = new BitmapImage(new Uri(imgSource, UriKind.RelativeOrAbsolute)); ;
        }

        public string getImgSource() {
            return imgSource;
        }

        public void setName(string name) {
            this.name = name;
            driverText.Text = name;
        }

        public string getName() {
            return name;
        }

        /// <summary>
        /// When selected, the border is visible and the background is RGB(27,30,37). Otherwise the
        /// border is Hidden, so it still keeps its layout space, and the background is the darker
        /// RGB(21,22,23).
        /// </summary>
        public void setSelect( bool select ) {
           isSelect = select;
           if (select)
           {
               driverBorder.Visibility = Visibility.Visible;
               driverView.Background = new SolidColorBrush(Color.FromRgb(27, 30, 37));
           }
           else {
               driverBorder.Visibility = Visibility.Hidden;
               driverView.Background = new SolidColorBrush(Color.FromRgb(21, 22, 23));
           }
        }

        public bool getSelect() {
            return isSelect;
        }

        public void setLocal(bool isLocal) {
            this.isLocal = isLocal;
        }

        public bool getLocal() {
            return isLocal;
        }
        private void driverView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A selectClick handler must be attached before the user clicks.
            selectClick(sender,this);
        }


        public void setFilePath(string filePath) {
            this.filePath = filePath;
        }

        public string getFilePath() {
            return filePath;
        }
    }
}
