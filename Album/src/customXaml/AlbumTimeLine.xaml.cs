/*
 * Lays out a horizontal timeline of album items, placing each one above or below a white centre
 * line that ends in an arrow, in a repeating pattern of four positions. Page_Loaded reverses myRes
 * and adds a connector line and item for each entry through setLoc. It then appends the three
 * centre-line shapes from drawCenterLine. addNewAlbum and DeleAlbum keep that child order by
 * removing and redrawing the trailing shapes. The scroll offset is saved to MainWindowState on
 * every scroll and restored on load when FallBack is set, and the thumbnail thread started on load
 * is interrupted when the page unloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Threading;
using Album.common;

namespace Album.customXaml
{
    /// <summary>
    /// Interaction logic for AlbumTimeLine.xaml
    /// </summary>
    public partial class AlbumTimeLine : Page
    {
        /// <summary>
        /// Albums to show. It must be assigned before the page loads, since Page_Loaded reads its
        /// Count; addNewAlbum and DeleAlbum keep it matching the items in panel.
        /// </summary>
        public List<MyItem> myRes;
        /// <summary>
        /// Raised with a null sender and null arguments once a non-empty timeline has been built
        /// and scrolled.
        /// </summary>
        public event System.EventHandler AfterLoaded;

        private List<Thread> List_Threads = new List<Thread>();

        //Random source for the tilt angle of the items
        Random rd = new Random();
        public AlbumTimeLine()
        {
            InitializeComponent();
        }
        //Build the timeline when the page is loaded
        private void Page_Loaded(object sender, RoutedEventArgs e)
        { 
            //Get the point to forword Scrollindex
            scrList.ScrollChanged += (o, ev) =>
            {
                // Saved on every scroll so a later load with FallBack set can return to the same
                // place.
                MainWindowState.AlbumTimeLine_XOffset = this.scrList.HorizontalOffset;
            };

            // With no albums nothing is drawn and AfterLoaded is not raised; only the scroll
            // handler is attached.
            if (myRes.Count == 0)
            {
                return;
            }
            else
            {
                // Reverses the shared list object in place, so anyone else holding it sees the new
                // order too.
                myRes.Reverse();
                //The start line
                Line lineStart = new Line();
                // Both ends are (0,50), so this line has zero length; it becomes the first child
                // of panel, ahead of every item.
                lineStart.X1 = 0;
                lineStart.X2 = 0;
                lineStart.Y1 = 50;
                lineStart.Y2 = 50;
                lineStart.Stroke = System.Windows.Media.Brushes.Black;
                lineStart.StrokeThickness = 8;
                lineStart.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                lineStart.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                panel.Children.Add(lineStart);

                // Positions start at 1 so setLoc's index % 4 cycle runs 1 above, 2 below, 3 above,
                // 4 below, then 5 repeats the first layout.
                int index = 1;
                foreach (MyItem item in myRes)
                {
                    Line myline = new Line();
                    item.Width = 166.4;
                    item.Height = 120;
                    setLoc(item, myline, index);
                    // Each connector line goes in just before its item; DeleAlbum relies on this
                    // order to remove the pair.
                    panel.Children.Add(myline);
                    panel.Children.Add(item);
                    index++;
                }

                //Draw center line
                drawCenterLine();

                panel.ScrollOwner = scrList;
                //Set to the last location or not
                if (MainWindowState.FallBack)
                    this.scrList.ScrollToHorizontalOffset(MainWindowState.AlbumTimeLine_XOffset);
                else
                    scrollToEnd();
                // Cleared so the next load scrolls to the end unless FallBack is set again.
                MainWindowState.FallBack = false;

                if (AfterLoaded != null)
                {
                    AfterLoaded(null, null);
                }

                //Get the last file thumbnail asynchronized
                List_Threads.Add(Album.common.CommonMethods.MyLoadLastMediaToBeThumbnail(this, myRes));

            }
        }

        public void scrollToEnd()
        {
            scrList.ScrollToRightEnd();
        }

        /// <summary>
        /// Appends one album without re-laying the existing ones. The last two children from
        /// drawCenterLine are removed only when albums exist, since an empty timeline has no centre
        /// line. The new item gets index myRes.Count after being added, so setLoc treats it as the
        /// last item.
        /// </summary>
        public void addNewAlbum(MyItem MyItem)
        {
            //Delete the last line
            if (myRes.Count > 0)
                panel.Children.RemoveRange(panel.Children.Count - 2, 2);
            MyItem.Width = 166.4;
            MyItem.Height = 120;
            myRes.Add(MyItem);
            Line myline = new Line();
            setLoc(MyItem, myline, myRes.Count);
            panel.Children.Add(myline);
            panel.Children.Add(MyItem);
            drawCenterLine();
            scrollToEnd();
        }

        /// <summary>
        /// Removes the last segment and arrow, the item with the connector line before it, and the
        /// item from myRes, then draws the end segment and arrow again while any album is left.
        /// </summary>
        public void DeleAlbum(MyItem MyItem)
        {
            //Delete the last line
            panel.Children.RemoveRange(panel.Children.Count - 2, 2);
            // With the trailing shapes gone, the item's index minus one is its connector line. The
            // item must be a child of panel, or IndexOf gives -1 and the range is invalid.
            panel.Children.RemoveRange(panel.Children.IndexOf(MyItem) - 1, 2);
            myRes.Remove(MyItem);
            // drawCenterLine reads myRes[0], so it is skipped once the list is empty.
            if (myRes.Count > 0)
                drawCenterLine();
        }


        /// <summary>
        /// Places one item and its connector line; intIndex % 4 picks the layout, and each layout
        /// uses its own distance, background image, visible label and a random tilt. Odd positions
        /// fill the bottom label and even positions fill the top one. Every margin is derived from
        /// Width and Height, so both must be set first.
        /// </summary>
        private void setLoc(MyItem myItem, Line myLine, int intIndex)
        {
            double doublerd; 

            if ((intIndex % 4) == 1)
            {
                if (intIndex == 1)
                {
                    // Index 1 differs only in the line's left margin of half the item width; the
                    // line coordinates from either branch are set again below.
                    myItem.Margin = new Thickness((myItem.Width / 2) * -1, 0, 0, myItem.Height * 5);
                    myLine.X1 = 0;
                    myLine.X2 = 0;
                    myLine.Y1 = myItem.Height * -5 / 2;
                    myLine.Y2 = 0;
                    myLine.Margin = new Thickness (myItem.Width/2,0,0,0);
                }
                else
                {
                    myItem.Margin = new Thickness((myItem.Width / 2) * -1, 0, 0, myItem.Height * 5);
                    myLine.X1 = myItem.Width / 2;
                    myLine.X2 = myItem.Width / 2;
                    myLine.Y1 = myItem.Height * -5 / 2;
                    myLine.Y2 = 0;
                }

                myItem.lableButtom.Text = SetShowFormat(myItem.fileInfo.Name, myItem.fileInfo.CreationTime);

                AddAlbumBackground(myItem, "/drawable/folder.png");

                // Random.Next excludes the upper bound, so the tilt is a whole number of degrees
                // from -15 to 14; the label gets the opposite angle.
                doublerd = rd.Next(-15, 15);
                CommonMethods.MyItem_Rotate(myItem, doublerd);
                myItem.lableButtom.Visibility = Visibility.Visible;
                myItem.lableButtom.Foreground = Brushes.White;
                CommonMethods.ElementRotate(myItem.lableButtom, -doublerd);
                // A new Thickness zeroes the other sides; Bottom becomes the top label's bottom
                // margin minus 80.
                myItem.lableButtom.Margin = new Thickness()
                {
                    Bottom = myItem.lableTop.Margin.Bottom-80
                };
                myLine.Stroke = Brushes.White;
                myLine.StrokeThickness = 2;
                myLine.X1 = myItem.Width/2;
                myLine.X2 = myItem.Width / 2;
                myLine.Y1 = myItem.Height * -5 / 2;
                myLine.Y2 = 0;
                myLine.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                myLine.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            }
            else if ((intIndex % 4) == 2)
            {
               
                // Below the line at 4 × 120 = 480, with a left margin of -83.2 + 30 = -53.2; the
                // line runs at x 60 from y 240 to 480.
                myItem.Margin = new Thickness(myItem.Width * -1 / 2 + 30, myItem.Height * 4, 0, 0);
                myItem.lableTop.Text = SetShowFormat(myItem.fileInfo.Name, myItem.fileInfo.CreationTime);

                AddAlbumBackground(myItem, "/drawable/folder_folded.png");

                doublerd = rd.Next(-15, 15);
                CommonMethods.MyItem_Rotate(myItem, doublerd);
                myItem.lableTop.Visibility = Visibility.Visible;
                myItem.lableTop.Foreground = Brushes.White;
                CommonMethods.ElementRotate(myItem.lableTop, -doublerd);
                // Uses the current top margin before replacing it, so the label sits 60 above its
                // previous position.
                myItem.lableTop.Margin = new Thickness()
                {
                    Top = myItem.lableTop.Margin.Top-60
                };
                myLine.Stroke = Brushes.White;
                myLine.StrokeThickness = 2;
                myLine.X1 = 60;
                myLine.X2 = 60;
                myLine.Y1 = myItem.Height * 4 / 2;
                myLine.Y2 = myItem.Height * 4;
                myLine.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                myLine.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            }
            else if ((intIndex % 4) == 3)
            {
                // Above the line but nearer than position 1: bottom margin 3 × 120 = 360, with the
                // line running from y -180 to 0 at x 0.
                myItem.Margin = new Thickness(myItem.Width * -1 / 2, 0 , 0, myItem.Height * 3);
                myItem.lableButtom.Text = SetShowFormat(myItem.fileInfo.Name,myItem.fileInfo.CreationTime);

                AddAlbumBackground(myItem, "/drawable/folder_folded.png");

                doublerd = rd.Next(-15, 15);
                CommonMethods.MyItem_Rotate(myItem, doublerd);
                myItem.lableButtom.Visibility = Visibility.Visible;
                myItem.lableButtom.Foreground = Brushes.White;
                CommonMethods.ElementRotate(myItem.lableButtom, -doublerd);
                myItem.lableButtom.Margin = new Thickness()
                {
                    Bottom = myItem.lableTop.Margin.Bottom - 80
                };
                myLine.Stroke = Brushes.White;
                myLine.StrokeThickness = 2;
                myLine.X1 = 0;
                myLine.X2 = 0;
                myLine.Y1 = myItem.Height /2* -3;
                myLine.Y2 = 0;
                myLine.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                myLine.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            }
            else if ((intIndex % 4) == 0)
            {
                // Below the line at 2.5 × 120 = 300, with the line at x 30 from y 150 to 300.
                myItem.lableTop.Text = SetShowFormat(myItem.fileInfo.Name,myItem.fileInfo.CreationTime);

                AddAlbumBackground(myItem, "/drawable/folder.png");

                doublerd = rd.Next(-15, 15);
                CommonMethods.MyItem_Rotate(myItem, doublerd);
                myItem.lableTop.Visibility = Visibility.Visible;
                myItem.lableTop.Foreground = Brushes.White;
                CommonMethods.ElementRotate(myItem.lableTop, -doublerd);
                myItem.lableTop.Margin = new Thickness()
                {
                    Top = myItem.lableTop.Margin.Top - 60
                };

                myItem.lableTop.Visibility = Visibility.Visible;
                // Only the last item keeps a zero right margin; the others get -(83.2 - 30) =
                // -53.2 on the right.
                if (intIndex == myRes.Count)
                {
                    myItem.Margin = new Thickness(myItem.Width * -1 / 2 + 30, myItem.Height * 2.5, 0, 0);
                }
                else
                {
                    myItem.Margin = new Thickness(myItem.Width * -1 / 2 + 30, myItem.Height * 2.5, -1 * (myItem.Width / 2 - 30), 0);
                }
                myLine.Stroke = Brushes.White;
                myLine.StrokeThickness = 2;
                myLine.X1 = 30;
                myLine.X2 = 30;
                myLine.Y1 = myItem.Height * 2.5 / 2;
                myLine.Y2 = myItem.Height * 2.5;
                myLine.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                myLine.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            }

            //Trip the DCIM String
            if (myItem.lableButtom.Text.IndexOf("DCIM") == 0)
            {
                // Text starting with DCIM is cut to those four characters, dropping the date line.
                // Both labels are checked, whichever branch ran.
                myItem.lableButtom.Text = myItem.lableButtom.Text.Substring(0, 4);
            }

            if (myItem.lableTop.Text.IndexOf("DCIM") == 0)
            {
                myItem.lableTop.Text = myItem.lableTop.Text.Substring(0, 4);
            }
        }

        //the method to add the background to MyItem
        private static void AddAlbumBackground(MyItem myItem, string filestring)
        {
            Image image1 = new Image();
            image1.Source = new BitmapImage(new Uri(filestring, UriKind.Relative));
            // Scales the image by 1.2 about (78.2, 30) for a 166.4 × 120 item.
            image1.RenderTransform = new ScaleTransform(1.2, 1.2, myItem.Width / 2 - 5, myItem.Height / 2 - 30);
            // Position 1 puts the image after BD's first child and before the rest, so BD must
            // already hold at least one child.
            myItem.BD.Children.Insert(1, image1);
        }

        //The show format method
        private string SetShowFormat(string Name, DateTime CreateDate)
        {
            string Rs = "";
            // Names over six characters are cut, so "Holiday2020" becomes "Holida..."; the short
            // date in the current culture's format follows on a second line.
            if (Name.Length > 6)
            {
                Name = Name.Substring(0, 6) + "...";
            }
            Rs = Name + "\r\n" + CreateDate.ToShortDateString();
            return Rs;
        }

        //Draw the center line with an arrow at its end
        private void drawCenterLine()
        {
            // The three shapes added here always end up as the last children of panel. The long
            // line starts left of x 0 by the item width times the album count, or times count
            // minus one above two albums, plus 1500. For example, five albums give 166.4 × 4 +
            // 1500, so X1 is -2165.6.
            Line BeginLine1 = new Line();
            if (myRes.Count > 2)
                BeginLine1.X1 = myRes[0].Width * (myRes.Count - 1) * -1 - 1500;
            else
                BeginLine1.X1 = myRes[0].Width * (myRes.Count) * -1 - 1500;
            BeginLine1.X2 = 0;
            BeginLine1.Y1 = 0;
            BeginLine1.Y2 = 0;
            BeginLine1.Stroke = System.Windows.Media.Brushes.White;
            BeginLine1.StrokeThickness = 2;
            BeginLine1.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            BeginLine1.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            panel.Children.Add(BeginLine1);

            Line BeginLine2 = new Line();
            BeginLine2.X1 = 0;
            BeginLine2.X2 = 150;
            BeginLine2.Y1 = 0;
            BeginLine2.Y2 = 0;
            BeginLine2.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            BeginLine2.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            BeginLine2.StrokeThickness = 2;
            BeginLine2.Stroke = System.Windows.Media.Brushes.White;
            panel.Children.Add(BeginLine2);

            Polygon ArrowPolygon = new Polygon();
            ArrowPolygon.Fill = System.Windows.Media.Brushes.White;
            ArrowPolygon.Width = 10;
            ArrowPolygon.Height = 10;
            // These points form a triangle pointing right, and Stretch.Fill scales it to 10 × 10.
            ArrowPolygon.Points.Add(new System.Windows.Point(-5, 5));
            ArrowPolygon.Points.Add(new System.Windows.Point(5, 0));
            ArrowPolygon.Points.Add(new System.Windows.Point(-5, -5));

            ArrowPolygon.Stretch = System.Windows.Media.Stretch.Fill;
            ArrowPolygon.Stroke = System.Windows.Media.Brushes.White;
            ArrowPolygon.StrokeThickness = 2;
            ArrowPolygon.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            ArrowPolygon.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            panel.Children.Add(ArrowPolygon);
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            CommonMethods.InteruptCurrentThreadList(List_Threads);
        }
    }
}
