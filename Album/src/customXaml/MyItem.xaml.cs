/*
 * A WPF user control for one file tile that holds the file's metadata (FileInfo, file type, size,
 * delete flag) and raises an item-click event. Selecting it scales the shadow border by a factor
 * that depends on the layout type, applies the BD grid's shared scale resource, and raises the
 * tile to z-index 99. Deselecting clears all three values. The checkbox can be shown, hidden or
 * checked, and the path getters read from fileInfo, so it must be assigned before they are called.
 */
using Album.customEnum;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Album.customXaml
{
    /// <summary>
    /// MyItem.xaml 的交互逻辑
    /// </summary>
    public partial class MyItem : UserControl
    {

        /// <summary>
        /// Backs isSelect as a dependency property, which defaults to false.
        /// </summary>
        public static readonly DependencyProperty isSelectProperty =
         DependencyProperty.Register("isSelect", typeof(bool), typeof(MyItem), new PropertyMetadata(false));

        public delegate void ITEMCLICK(MyItem p);
        public event ITEMCLICK itemClick;

        public delegate void CHECKCLICK(MyItem p);
        public event CHECKCLICK checkBoxClick;

        public static Thickness _Thickness { get; set; }
        public static Brush _Brush { get; set; }
        public void setSelect(bool isSelect, LayoutType lay)
        {
            if (isSelect)
            {
                // These are captured only on an unselected-to-selected change; being static, they
                // are shared by every tile and hold whichever tile changed last.
                if (this.isSelect != isSelect)
                {
                    _Thickness = Border1.BorderThickness;
                    _Brush = Border1.BorderBrush;
                }
                if (lay == LayoutType.ALL_SCREEN || lay == LayoutType.ALBUM_WATERFALL)
                {
                    // The scale center is offset from the middle, so a 200x100 tile scales around
                    // (105, 30), stretching 1.15 wide and 1.3 tall.
                    ShadowBorder.RenderTransform =new ScaleTransform(1.15, 1.3, this.Width / 2 + 5, this.Height / 2 - 20);
                    // A resource reference tracks the "BDScaleTrans" resource, so changing that
                    // resource updates every selected tile.
                    BD.SetResourceReference(Grid.RenderTransformProperty, "BDScaleTrans");
                }
                else if (lay == LayoutType.ALBUM_MEDIA_WATERFALL)
                {
                    ShadowBorder.RenderTransform = new ScaleTransform(1.05, 1.05, this.Width / 2, this.Height / 2);
                    BD.SetResourceReference(Grid.RenderTransformProperty, "BDScaleTrans");
                }
                else
                {
                    ShadowBorder.RenderTransform = new ScaleTransform(1.05, 1.05, this.Width / 2, this.Height / 2);
                    BD.SetResourceReference(Grid.RenderTransformProperty, "BDScaleTrans");
                }
                // A z-index of 99 draws the selected tile above its siblings in the panel.
                this.SetValue(Panel.ZIndexProperty, 99);
            }
            else
            {
                // ClearValue drops the local value so XAML or style values apply again, rather
                // than setting null.
                ShadowBorder.ClearValue(Grid.RenderTransformProperty);
                BD.ClearValue(Grid.RenderTransformProperty);
                this.ClearValue(Panel.ZIndexProperty);
            }
            this.isSelect = isSelect;
        }

        public bool isShowCb
        {
            set; get;
        }
        public void setShowCb(bool isShowCb)
        {
            if (isShowCb)
            {
                checkBox1.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden keeps the checkbox's layout space, so the tile does not reflow.
                checkBox1.Visibility = Visibility.Hidden;
            }
            this.isShowCb = isShowCb;
        }
        public List<MyItem> ItemOwner_List { get; set; }

        public FileInfo fileInfo
        {
            get; set;
        }

        private void SurfaceButton_Click(object sender, RoutedEventArgs e)
        {
            // A handler must be subscribed before any click, because the event is invoked without
            // a null check.
            itemClick(this);
            // Marking the event handled stops it from bubbling to parent elements.
            e.Handled = true;
        }
        public FileType fileType
        {
            get; set;
        }

        public MyItem()
        {
            this.InitializeComponent();
        }


        public void setChecked(bool isCheck)
        {
            isChecked = isCheck;
            checkBox1.IsChecked = isCheck;
        }
        public bool isChecked { get; set; }


        public bool isSelect
        {
            get { return (bool)GetValue(isSelectProperty); }
            set { SetValue(isSelectProperty, value); }
        }
        public long fileSize
        {
            get; set;
        }

        public bool isDelete { get; set; }



        public string getFileDirectory()
        {
            return fileInfo.DirectoryName;
        }

        public string getFilePath()
        {
            return fileInfo.FullName;
        }

        public string getExtension()
        {
            return fileInfo.Extension;
        }
    }
}
