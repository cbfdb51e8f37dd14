/*
 * Shows myRes as one flat panel of thumbnails and starts background thumbnail loading for them.
 * Page_Loaded places every item at 202.4x151.8 with its file name set but hidden, sets start to
 * myRes.Count and queues all items for loading. DrawmyRes and the scroll handler instead add
 * 240x180 items labelled with the running start counter. The first item's fileType decides video
 * or image loading each time, and Page_Unloaded passes every recorded loader thread to
 * CommonMethods.InteruptCurrentThreadList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Threading;
using Album.customEnum;
using Album.common;
using Microsoft.Surface.Presentation.Controls;

namespace Album.customXaml
{
    /// <summary>
    /// MediaWaterfall.xaml 的交互逻辑
    /// </summary>
    public partial class MediaWaterfall : Page
    {
        /// <summary>
        /// Must be assigned before the page loads, since every method indexes it directly.
        /// </summary>
        public List<MyItem> myRes;

        private List<Thread> List_Threads = new List<Thread>();

        /// <summary>
        /// This is the running count of placed items; it serves both as the next index for the
        /// scroll handler and as the label text DrawmyRes writes.
        /// </summary>
        private int start = 0;

        public MediaWaterfall()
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
            start = myRes.Count;

            if (myRes.Count > 0 && (myRes[0].fileType == customEnum.FileType.FILE_MEDIA || myRes[0].fileType == customEnum.FileType.FILE_ALL_MEDIA))
            {
                List_Threads.Add(CommonMethods.LoadVideoThumbnails(this, myRes));
            }
            else
                List_Threads.Add(CommonMethods.LoadThumbnails(this, myRes));
        }

        public void DrawmyRes()
        {
            List<MyItem> Thumbs = new List<MyItem>();
            // The cast applies to the ceiling, which is then multiplied by 7 items per row: a
            // 500-high viewport gives ceil(2.78) = 3, so 21 items, clamped to myRes.Count on the
            // next line.
            int rows = (int)Math.Ceiling(scrList.ViewportHeight / 180) * 7;
            rows = rows < myRes.Count ? rows : myRes.Count;
            for (int i = 0; i < rows; i++)
            {
                // Items are placed from index 0, not from start; each label shows the value of
                // start at that moment, so with start at 0 the labels read 0, 1, 2 and so on.
                myRes[i].Width = 240;
                myRes[i].Height = 180;
                myRes[i].Margin = new Thickness(10);
                myRes[i].ButtomTextBox.Text = start.ToString();
                myRes[i].ButtomTextBox.Visibility = Visibility.Visible;
                Thumbs.Add(myRes[i]);
                this.panel.Children.Add(myRes[i]);
                start++;
            }

            if (myRes.Count > 0 && (myRes[0].fileType == customEnum.FileType.FILE_MEDIA || myRes[0].fileType == customEnum.FileType.FILE_ALL_MEDIA))
            {
                List_Threads.Add(CommonMethods.LoadVideoThumbnails(this, Thumbs));
            }
            else
                List_Threads.Add(CommonMethods.LoadThumbnails(this, Thumbs));
        }

        private void scrList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            int rows = (int)Math.Round(e.ViewportHeight / 180);

            // Loads more once less than one viewport of content remains below the view; a zero
            // ViewportHeight, before layout, is ignored.
            if ((e.VerticalOffset + e.ViewportHeight * 2) > (e.ExtentHeight) && e.ViewportHeight != 0)
            {
                List<MyItem> Thumbs = new List<MyItem>();

                // rows is the rounded number of 180-pixel rows in the viewport; indices at or past
                // myRes.Count are skipped, so Thumbs can be empty when the loader is called.
                for (int i = 0; i < rows; i++)
                {
                    if (start < myRes.Count)
                    {
                        myRes[start].Width = 240;
                        myRes[start].Height = 180;
                        myRes[start].Margin = new Thickness(10);
                        myRes[start].ButtomTextBox.Text = start.ToString();
                        myRes[start].ButtomTextBox.Visibility = Visibility.Visible;
                        Thumbs.Add(myRes[start]);
                        this.panel.Children.Add(myRes[start]);
                        start++;
                    }
                }
                if (myRes.Count > 0 && (myRes[0].fileType == customEnum.FileType.FILE_MEDIA || myRes[0].fileType == customEnum.FileType.FILE_ALL_MEDIA))
                {
                    List_Threads.Add(CommonMethods.LoadVideoThumbnails(this, Thumbs));
                }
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
