using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Album.common;

namespace Album.customXaml
{
    /// <summary>
    /// AlbumMediaWaterfall.xaml 的交互逻辑：相册内的照片和视频以瀑布流排列
    /// </summary>
    public partial class AlbumMediaWaterfall : Page
    {
        public List<MyItem> myRes;

        /// <summary>
        /// 当前相册的完整路径
        /// </summary>
        public string albumName;

        /// <summary>
        /// 粘贴后新增的项，由 addNewItemRender 加入页面
        /// </summary>
        public List<MyItem> NewAddItems;

        public event System.EventHandler AfterLoaded;

        private List<Thread> List_Threads = new List<Thread>();

        public AlbumMediaWaterfall()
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
                item.lableButtom.Visibility = Visibility.Hidden;
                panel.Children.Add(item);
            }

            if (AfterLoaded != null)
            {
                AfterLoaded(null, null);
            }

            // Photos and videos are mixed here, so each item's thumbnail follows its own type.
            List_Threads.Add(CommonMethods.LoadThumbnailsDependsOnFileType(this, myRes));
        }

        /// <summary>
        /// The new items already carry their size and thumbnail; they join the list and the page.
        /// </summary>
        public void addNewItemRender()
        {
            foreach (MyItem item in NewAddItems)
            {
                myRes.Add(item);
                panel.Children.Add(item);
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            CommonMethods.InteruptCurrentThreadList(List_Threads);
        }
    }
}
