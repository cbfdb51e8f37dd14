/*
 * Shows MyItem thumbnails grouped by the day each file was created, newest day first, and starts
 * background thumbnail loading for the items it places. Page_Loaded builds one titled WrapPanel
 * per date inside panel and collects the placed items in display order for the loader. The scroll
 * handler appends further myRes items from index start when the view nears the bottom.
 * Page_Unloaded passes every recorded loader thread to CommonMethods.InteruptCurrentThreadList,
 * and myRes must be set before the page loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using Album.customEnum;
using Album.common;
using Microsoft.Surface.Presentation.Controls;



namespace Album.customXaml
{
    /// <summary>
    /// MediaTime.xaml 的交互逻辑
    /// </summary>
    public partial class MediaTime : Page
    {
        public Grid table
        {
            get
            {
                return hg;
            }

            set
            {
                hg = value;
            }
        }

        private Grid hg;

        /// <summary>
        /// Items to display; Page_Loaded and the scroll handler index into it directly, so it must
        /// be assigned before the page loads.
        /// </summary>
        public List<MyItem> myRes;

        private List<Thread> List_Threads = new List<Thread>();

        private int start = 0;

        public MediaTime()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Sorting by date before GroupBy keeps the groups in descending date order, because
            // GroupBy yields groups in the order their keys first appear.
            var groups = myRes.OrderByDescending(x => x.fileInfo.CreationTime.Date).GroupBy(x => x.fileInfo.CreationTime.Date);
            List<MyItem> Thumbs = new List<MyItem>();
            foreach (var group in groups)
            {
                //head
                StackPanel panelTitle = new StackPanel();
                Label date = new Label();
                date.Foreground = System.Windows.Media.Brushes.White;
                date.FontSize = 22;
                date.Content = group.Key.ToString("yyyy-MM-dd");
                WrapPanel panel = new WrapPanel();
                panelTitle.Children.Add(date);
                panelTitle.Children.Add(panel);

                var items = group.ToList().OrderByDescending(x => x.fileInfo.CreationTime).ThenBy(t => t.fileInfo.Name);
                foreach (MyItem item in items)
                {
                    item.Width = 202.4;
                    item.Height = 151.8;
                    item.Margin = new Thickness(2.55);
                    Thumbs.Add(item);
                    panel.Children.Add(item);
                }
                this.panel.Children.Add(panelTitle);
            }
            start = myRes.Count;

            // Only the first item's fileType chooses video or image thumbnail loading for the
            // whole batch; the Count check guards the myRes[0] access.
            if (myRes.Count > 0 && (myRes[0].fileType == customEnum.FileType.FILE_MEDIA || myRes[0].fileType == customEnum.FileType.FILE_ALL_MEDIA))
            {
                List_Threads.Add(CommonMethods.LoadVideoThumbnails(this, Thumbs));
            }
            else
                List_Threads.Add(CommonMethods.LoadThumbnails(this, Thumbs));

            this.panel.ScrollOwner = scrList;
        }

        public void DrawmyRes()
        {
        }

        private void scrList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // This is the number of 180-pixel rows that fit the viewport, rounded: a 540-high
            // viewport gives 3, and a 450-high one rounds 2.5 to 2 because Math.Round uses
            // banker's rounding.
            int rows = (int)Math.Round(e.ViewportHeight / 180);

            // Fires once less than one viewport of content remains below the visible area, e.g.
            // extent 2000, viewport 540 and offset 1000 give 2080 > 2000; a zero viewport, before
            // layout, is skipped.
            if ((e.VerticalOffset + e.ViewportHeight * 2) > (e.ExtentHeight) && e.ViewportHeight != 0)
            {
                List<MyItem> Thumbs = new List<MyItem>();

                for (int i = 0; i < rows; i++)
                {
                    if (start < myRes.Count)
                    {
                        myRes[start].Width = 240;
                        myRes[start].Height = 180;
                        myRes[start].Margin = new Thickness(10);
                        // Appended items are sized 240x180 rather than the loaded size, are
                        // labelled with their index in myRes, and go straight into panel rather
                        // than into a date group.
                        myRes[start].ButtomTextBox.Text = start.ToString();
                        myRes[start].ButtomTextBox.Visibility = Visibility.Visible;
                        Thumbs.Add(myRes[start]);
                        this.panel.Children.Add(myRes[start]);
                        start++;
                    }
                }

                if (myRes.Count > 0 && (myRes[0].fileType == customEnum.FileType.FILE_MEDIA || myRes[0].fileType == customEnum.FileType.FILE_ALL_MEDIA))
                    List_Threads.Add(CommonMethods.LoadVideoThumbnails(this, Thumbs));
                else
                    List_Threads.Add(CommonMethods.LoadThumbnails(this, Thumbs));
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            CommonMethods.InteruptCurrentThreadList(List_Threads);
        }
    }
}
