using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Album.common;

namespace Album.customXaml
{
    /// <summary>
    /// AlbumWaterfall.xaml 的交互逻辑：相册以瀑布流排列
    /// </summary>
    public partial class AlbumWaterfall : Page
    {
        public List<MyItem> myRes;
        public event System.EventHandler AfterLoaded;

        private List<Thread> List_Threads = new List<Thread>();

        public AlbumWaterfall()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (MyItem item in myRes)
            {
                item.Width = 202.4;
                item.Height = 151.8;
                item.Margin = new Thickness(2.55);
                item.lableButtom.Text = item.fileInfo.Name;
                // White on the dark window, as the time line draws the album names.
                item.lableButtom.Foreground = System.Windows.Media.Brushes.White;
                panel.Children.Add(item);
            }

            if (AfterLoaded != null)
            {
                AfterLoaded(null, null);
            }

            // Each album shows its newest photo or video as its cover.
            List_Threads.Add(CommonMethods.MyLoadLastMediaToBeThumbnail(this, myRes));
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            CommonMethods.InteruptCurrentThreadList(List_Threads);
        }
    }
}
