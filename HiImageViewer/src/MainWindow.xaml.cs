/*
 * A full-screen image viewer window keeps a list of image paths, builds a horizontal thumbnail
 * strip from it and shows the selected image, scaled to fit, as the background of a scatter view
 * item. Paths come either from a FileInfo list given to the second constructor or from UDP
 * messages read on a background thread; those messages are handed to the dispatcher, which
 * rebuilds `paths` and calls loadImg. focusIndex highlights a thumbnail, loads the main image and
 * scrolls the strip, and thumbnail clicks, swipes, Next/Prev and the slideshow timer all reach it
 * through nowIndex. A one-second System.Timers.Timer advances the slideshow once durTime has
 * passed, while a DispatcherTimer counts `count` down to hide the overlay menu. Device arrival and
 * removal messages drop missing paths and rebuild the strip, or close the window when none remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using Microsoft.Surface.Presentation.Controls;
using System.Windows.Interop;
using Common;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Effects;

namespace HiImageViewer
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Lowercase extensions accepted by addImageList for UDP lists. Init checks its own three
        /// extensions instead, and ".jpeg" is not among them.
        /// </summary>
        private string[] imgType = { ".png", ".jpg", ".jpeg", ".bmp" };
        /// <summary>
        /// Image shown instead of a main image or thumbnail whose file cannot be read.
        /// </summary>
        private const string defaultImgPath = "C:\\HiShellResource\\Album\\A1";

        #region 滚动框内容
        /// <summary>
        /// Width of the gap rectangle after each thumbnail. focusIndex sets the gaps on both sides
        /// of the focused thumbnail to 0.
        /// </summary>
        private int rectWidth = 15;
        /// <summary>
        /// Index into imgControlList of the image on display. It is shared by focusIndex's callers
        /// and the slideshow, and it is set from a UDP message before loadImg runs.
        /// </summary>
        private int nowIndex = 0;
        /// <summary>
        /// Set on press over the main image and cleared by focusIndex, so one drag switches at most
        /// one image even if the pointer keeps moving.
        /// </summary>
        private bool canSwitch = false;
        private double downWidth = 0;
        private double downHeight = 0;

        /// <summary>
        /// Toggled by loopImg_MouseDown and read by theout to choose between sequential and random
        /// advance.
        /// </summary>
        private Common.LoopMode loopMode = Common.LoopMode.ListMode;
        private bool play = false;

        /// <summary>
        /// 鼠标按下点坐标
        /// </summary>
        private System.Windows.Point downPoint = new System.Windows.Point(0, 0);

        /// <summary>
        /// 图片路径集合
        /// </summary>
        List<string> paths = new List<string>();

        /// <summary>
        /// Parallel lists: rectList[i] is the gap placed after imgControlList[i]. Both are rebuilt
        /// together by loadImg.
        /// </summary>
        List<ImgControl> imgControlList = new List<ImgControl>();
        List<Rectangle> rectList = new List<Rectangle>();

        /// <summary>
        /// Slideshow interval in milliseconds. theout compares it, divided by 1000, against a count
        /// of one-second ticks.
        /// </summary>
        double durTime = 2000d; //图片轮播时间
        /// <summary>
        /// Number of one-second ticks since the last slideshow advance. It is incremented on the
        /// timer's thread.
        /// </summary>
        int countIndex = 0; //基于定时器的计时器
        #endregion

        /// <summary>
        /// Overwritten in Window_Loaded. A value above 1920 makes ReceiveData halve the received
        /// left and width.
        /// </summary>
        private double screenWidth = 1920;
        private double downOrientation = 0;
        /// <summary>
        /// Seconds left before the overlay hides. MyTimerTick decrements it, and each menu handler
        /// resets it to 5 to keep the menu visible.
        /// </summary>
        private int count = 5; //菜单自动隐藏倒计时
        /// <summary>
        /// The countdown in MyTimerTick only advances while this is true.
        /// </summary>
        private bool isEnable = true;
        /// <summary>
        /// Text of the last UDP datagram. Dispatcher.Invoke blocks until its callback returns, so
        /// the callback parses this string before the loop reads the next datagram.
        /// </summary>
        private string receiveString = "";
        /// <summary>
        /// Port the UDP listener in ReceiveData binds to.
        /// </summary>
        public int ConnectPort = 11032;

        public MainWindow()
        {
            InitializeComponent();

            // Marks Alt+F4 as handled so the key combination does not close the window.
            this.KeyDown += (sender, e) => {
                // WPF程序关闭时禁用alt+f4快捷键 
                if (e.KeyStates == Keyboard.GetKeyStates(Key.F4) && Keyboard.Modifiers == ModifierKeys.Alt)
                {
                    e.Handled = true;//如果不设为true，alt+f4还是能关闭程序
                }
            };
        }
        /// <summary>
        /// 供USBViwer调用时，使用的构造函数
        /// </summary>
        /// <param name="_Lfile"></param>
        public MainWindow(List<FileInfo> _Lfile) : this()
        {
            // Must be stored before Init, which iterates _Lfile.
            this._Lfile = _Lfile;


            Init();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads capability index 118 of the whole-screen device context into screenWidth.
            IntPtr dc11 = Win32Api.GetDC(IntPtr.Zero);
            screenWidth = Win32Api.GetDeviceCaps(dc11, 118);
            // Hooks the window procedure so DeveiceChanged sees device messages. The source is
            // null if the window has no HWND yet.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null) source.AddHook(DeveiceChanged);

            // Receives the picture lists sent over UDP on ConnectPort.
            recThread = new Thread(ReceiveData);
            // A background thread does not keep the process alive once the window closes.
            recThread.IsBackground = true;
            recThread.Start();

            //增加定时器执行
            DispatcherTimer _myTime = new DispatcherTimer();
            // Timer_Tick stops this timer on its first tick, so it fires once.
            _myTime.Interval = TimeSpan.FromSeconds(0.01);
            _myTime.Tick += new EventHandler(Timer_Tick);
            _myTime.Start();

            //加载后自动开始播放
            DispatcherTimer timer2 = new DispatcherTimer();
            timer2.Interval = TimeSpan.FromSeconds(0.01);
            // timer2 fires about 10 ms after load and queues u2, which stops the timer and toggles
            // playback. Because play starts false, this starts the slideshow.
            timer2.Tick += (s1, e1) => {
                this.Dispatcher.BeginInvoke(new Action(u2), new object[0]);
            };
            timer2.Start();

            void u2()
            {
                timer2.Stop();
                // Null arguments are passed because the handler does not read sender or args.
                playImg_MouseDown(null, null);

            }

        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Stops whichever timer raised the tick, making it a one-shot.
            DispatcherTimer _timer = sender as DispatcherTimer;
            _timer.Stop();
        }

        /// <summary>
        /// 供USBViwer调用时，加载文件列表中的图片
        /// </summary>
        private void Init()
        {
            foreach (FileInfo file in _Lfile)
            {
                // Case-insensitive match on the extension. Files that do not match are skipped
                // without being logged.
                if (file.Extension.ToLower() == ".jpg" ||
                    file.Extension.ToLower() == ".png" ||
                    file.Extension.ToLower() == ".bmp")
                {
                    paths.Add(file.FullName);
                }
            }
            // The drop shadow is set before the images load so the name label is styled on first
            // display.
            displayInit();//显示效果初始化
            loadImg(paths);
        }

        private void displayInit()
        {
            // A slight black shadow behind the file name label keeps it readable over light
            // images.
            DropShadowEffect myDropShadowEffect = new DropShadowEffect();
            myDropShadowEffect.ShadowDepth = 1.000000;
            myDropShadowEffect.Color = Colors.Black;
            myDropShadowEffect.Opacity = 0.54;
            myDropShadowEffect.Direction = 0.0;
            nameLabel.Effect = myDropShadowEffect;
        }

        /// <summary>
        /// 加载image
        /// </summary>
        /// <param name="paths"></param>
        private void loadImg(List<string> paths)
        {
            // All three collections are cleared so no old controls or gaps remain. The strip is
            // laid out as a leading spacer, then a thumbnail and its gap for each path, then a
            // trailing spacer.
            stackPanel.Children.Clear();
            rectList.Clear();
            imgControlList.Clear();

            Rectangle rect1 = new Rectangle();
            rect1.IsHitTestVisible = false;
            // 840 equals 1920/2 - 120, half a thumbnail less than half the screen, so the first
            // thumbnail can scroll to the centre. Window_SizeChanged recomputes this width.
            rect1.Width = 840;
            stackPanel.Children.Add(rect1);

            int index = 0;
            foreach (string path in paths)
            {
                ImgControl imgControl = new ImgControl();
                imgControl.Width = 240;
                imgControl.Height = 130;
                imgControl.setImgSource(path);
                // The Tag carries the list index back to ImgBtn_Click.
                imgControl.imgBtn.Tag = index;
                imgControl.imgBtn.Click += ImgBtn_Click;
                stackPanel.Children.Add(imgControl);//添加滚动框
                imgControlList.Add(imgControl);
                index++;

                Rectangle rect = new Rectangle();
                rect.Width = rectWidth;
                stackPanel.Children.Add(rect);
                rectList.Add(rect);
            }

            Rectangle rect2 = new Rectangle();
            rect2.IsHitTestVisible = false;
            rect2.Width = 1840;
            // A wide trailing spacer lets the last thumbnails also scroll to the centre.
            stackPanel.Children.Add(rect2);

            // Shows the image at nowIndex. An empty list or an out-of-range index leaves the main
            // view unchanged.
            focusIndex(nowIndex, false);
        }


        /// <summary>
        /// 滚动框图片点击事件
        /// </summary>
        private void ImgBtn_Click(object sender, RoutedEventArgs e)
        {
            SurfaceButton sBtn = sender as SurfaceButton;
            // The index comes from the Tag set in loadImg and becomes the shared current index.
            nowIndex = (int)sBtn.Tag;
            focusIndex(nowIndex, true);
        }

        private void focusIndex(int index, bool isLoadMainImg)
        {
            //指针防止越界
            if (index < 0 || index >= imgControlList.Count)
            {
                // Out-of-range indexes, including any index on an empty list, return without
                // changing the display.
                return;
            }

            // Every gap and thumbnail is reset first so only the new focus stands out.
            foreach (Rectangle rect in rectList)
            {
                rect.Width = rectWidth;
            }
            foreach (ImgControl imc in imgControlList)
            {
                imc.Width = 240;
                imc.Height = 130;
                imc.dock.Visibility = Visibility.Hidden;
            }
            //焦点与左右两个图片之间的矩形宽度设为0
            if (index > 0)
            {
                // The gaps before and after the focus close up. For example, with index 2 of 5,
                // rectList[1] and rectList[2] become 0 wide. The last item's trailing gap keeps
                // its width.
                rectList[index - 1].Width = 0;
            }
            if (index < rectList.Count - 1)
            {
                rectList[index].Width = 0;
            }

            //设置焦点的宽高，并显示背景
            imgControlList[index].Width = 252;
            // The focused thumbnail grows from 240x130 to 252x147 and shows its background dock.
            imgControlList[index].Height = 147;
            imgControlList[index].dock.Visibility = Visibility.Visible;


            //显示右侧主展示内容
            string testStr = imgControlList[index].getImgSource();
            BitmapImage imageMain = new BitmapImage();
            try
            {
                // The file is read fully into memory and decoded from a MemoryStream. Freeze makes
                // the bitmap immutable so it can be shared.
                imageMain.BeginInit();
                //滚条初始化的时候，如果此时有图片正在被加载，这个地方按理说会报错的，因为报错了故采用try.cache试试
                byte[] data = File.ReadAllBytes(testStr);//真正的加载文件操作
                MemoryStream stream = new MemoryStream(data);
                imageMain.StreamSource = stream;
                imageMain.EndInit();
                imageMain.Freeze();
            }
            catch (Exception)
            {
                LogHelper.WriteLog("focusIndex文件不存在");
                // Any read or decode failure is logged and the default image path is used instead.
                imageMain = new BitmapImage(new Uri(defaultImgPath, UriKind.RelativeOrAbsolute));
            }


            ImageBrush brush = new ImageBrush(imageMain);
            // Uniform stretch keeps the image's aspect ratio inside the item.
            brush.Stretch = System.Windows.Media.Stretch.Uniform;
            //主图背景设置
            scatterViewItem.Background = brush;
            //图片名称
            nameLabel.Content = System.IO.Path.GetFileName(testStr);
            //以屏幕中间为轴显示主图
            scatterViewItem.Center = new System.Windows.Point(this.Width * (1920 / 2) / 1920, (1080 / 2));
            /* **    全屏旋转缩放设置   **  */
            scatterViewItem.CanMove = false;
            scatterViewItem.CanRotate = false;
            scatterViewItem.CanScale = false;
            // The centre set above is Width*960/1920, half the window width, at height 540.
            // Orientation, movement, rotation and scale are reset so a zoom or rotation from the
            // previous image does not carry over.
            scatterViewItem.Orientation = 0;
            scatterViewItem.Width = this.Width;
            scatterViewItem.Height = 1080;

            // Ends the current swipe so PreviewMouseMove cannot switch again during the same
            // press.
            canSwitch = false;
            // Each index is 256 px of scroll offset, for example index 3 gives 768.
            // scrList_ScrollChanged divides by the same 256 to find the index.
            surfaceScrollViewer.ScrollToHorizontalOffset(256 * nowIndex);
        }

        /// <summary>
        /// 滚动列表切换下一张图片
        /// </summary>
        /// <param name="index"></param>
        private void Next(int index)
        {
            // Works on the argument only, so nowIndex is left unchanged. Past the last item it
            // wraps to 0.
            index++;
            if (index > imgControlList.Count - 1)
            {
                index = 0;
            }
            focusIndex(index, true);
        }

        /// <summary>
        /// 自动模式切换方法
        /// </summary>
        private void Next()
        {
            // Wraps forward: with 4 images, 3 becomes 0. On an empty list nowIndex becomes 0 and
            // focusIndex does nothing.
            nowIndex++;
            if (nowIndex > imgControlList.Count - 1)
            {
                nowIndex = 0;
            }
            focusIndex(nowIndex, true);
        }

        /// <summary>
        /// 自动模式切换方法
        /// </summary>
        private void Prev()
        {
            // Wraps backward: 0 becomes Count-1. On an empty list this gives -1, which focusIndex
            // ignores.
            nowIndex--;
            if (nowIndex < 0)
            {
                nowIndex = imgControlList.Count - 1;
            }
            focusIndex(nowIndex, true);
        }

        /// <summary>
        /// 图片进行缩放时，小于等于初始宽度将不可平移
        /// </summary>
        private void ScatterViewItem_ContainerManipulationDelta(object sender, ContainerManipulationDeltaEventArgs e)
        {
            // Panning is enabled only while the item is zoomed wider than the window.
            if (scatterViewItem.Width <= this.Width)
            {
                scatterViewItem.CanMove = false;
            }
            else
            {
                scatterViewItem.CanMove = true;
            }

        }

        private void scatterViewItem_ContainerManipulationCompleted(object sender, ContainerManipulationCompletedEventArgs e)
        {
            // On release, orientation snaps to the nearest quarter turn, for example 100 becomes
            // 90 and 330 becomes 0. Values outside 0..360 are left as they are.
            downOrientation = scatterViewItem.Orientation;
            double orientation = scatterViewItem.Orientation;
            if (orientation >= 0 && orientation < 45)
            {
                scatterViewItem.Orientation = 0;
            }
            else if (orientation >= 45 && orientation < 135)
            {
                scatterViewItem.Orientation = 90;
            }
            else if (orientation >= 135 && orientation < 225)
            {
                scatterViewItem.Orientation = 180;
            }
            else if (orientation >= 225 && orientation < 315)
            {
                scatterViewItem.Orientation = 270;
            }
            else if (orientation >= 315 && orientation <= 360)
            {
                scatterViewItem.Orientation = 0;
            }

            //缩放时主图width与初始化值一致时，回到屏幕中间
            if (scatterViewItem.Width <= this.Width)
            {
                // When not zoomed, the item returns to the middle of the window: half its width
                // and y 540.
                System.Windows.Point point = scatterViewItem.ActualCenter;
                point.X = this.Width / 2;
                point.Y = 1080 * 0.5;
                scatterViewItem.Center = point;
                return;
            }
        }
        private void scatterViewItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Records the starting orientation and pointer position that PreviewMouseMove compares
            // against. It enables rotate and scale, which focusIndex turns off again.
            downOrientation = scatterViewItem.Orientation;
            downHeight = scatterViewItem.Height;
            downWidth = scatterViewItem.Width;
            downPoint = e.GetPosition(this);
            canSwitch = true;
            scatterViewItem.CanRotate = true;
            scatterViewItem.CanScale = true;
        }
        private void ScatterView_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A swipe counts only while the press is still armed and the left button is held.
            if (canSwitch && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                System.Windows.Point currentPoint = e.GetPosition(this);
                // Swipes are ignored once the item has been rotated during this press.
                if (scatterViewItem.Orientation - downOrientation == 0)
                {
                    // A rightward drag of more than 95 px with less than 90 px of vertical drift
                    // shows the previous image. For example, down at x=500 and now at x=610 with
                    // 20 px of drift triggers it.
                    if (currentPoint.X - downPoint.X > 95 && Math.Abs(currentPoint.Y - downPoint.Y) < 90)
                    {
                        // When zoomed with its centre between x 400 and 1500, the drag is left to
                        // pan the image instead.
                        if (scatterViewItem.Width > this.Width && (scatterViewItem.ActualCenter.X <= 1500 && scatterViewItem.ActualCenter.X >= 400))
                        {
                            return;
                        }

                        Prev();
                    }
                    // A leftward drag under the same limits shows the next image.
                    if (downPoint.X - currentPoint.X > 95 && Math.Abs(currentPoint.Y - downPoint.Y) < 90)
                    {
                        if (scatterViewItem.Width > this.Width && (scatterViewItem.ActualCenter.X <= 1500 && scatterViewItem.ActualCenter.X >= 400))
                        {
                            return;
                        }
                        Next();
                    }
                }
            }
        }

        private void scatterViewItem_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Movement under 5 px on both axes counts as a tap. A tap toggles the overlay: it
            // hides everything including timeView, or restarts it through showOverlay.
            System.Windows.Point currentPoint = e.GetPosition(this);
            if (Math.Abs(currentPoint.X - downPoint.X) < 5 && Math.Abs(currentPoint.Y - downPoint.Y) < 5)
            {
                if (surfaceScrollViewer.Visibility == Visibility.Visible)
                {
                    surfaceScrollViewer.Visibility = Visibility.Hidden;
                    nameLabel.Visibility = Visibility.Hidden;
                    dock1.Visibility = Visibility.Hidden;
                    dock2.Visibility = Visibility.Hidden;
                    btnStackPanel.Visibility = Visibility.Hidden;
                    timeView.Visibility = Visibility.Hidden;
                }
                else
                {
                    showOverlay();//菜单展示时长
                }
            }
        }



        /// <summary>
        /// 轮播间隔设为2秒
        /// </summary>
        private void time1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each interval option checks its own box, clears the other three and sets durTime: 2
            // s here, then 5 s, 10 s and 60 s in the next handlers.
            count = 5;
            time1.IsChecked = true;
            time2.IsChecked = false;
            time3.IsChecked = false;
            time4.IsChecked = false;
            durTime = 2000;
        }

        private void time2_MouseDown(object sender, MouseButtonEventArgs e)
        {
            count = 5;
            time1.IsChecked = false;
            time2.IsChecked = true;
            time3.IsChecked = false;
            time4.IsChecked = false;
            durTime = 5000;
        }

        private void time3_MouseDown(object sender, MouseButtonEventArgs e)
        {
            count = 5;
            time1.IsChecked = false;
            time2.IsChecked = false;
            time3.IsChecked = true;
            time4.IsChecked = false;
            durTime = 10000;
        }

        private void time4_MouseDown(object sender, MouseButtonEventArgs e)
        {
            count = 5;
            time1.IsChecked = false;
            time2.IsChecked = false;
            time3.IsChecked = false;
            time4.IsChecked = true;
            durTime = 60000;
        }

        private void loopImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            count = 5;
            // Toggles between list and shuffle mode and swaps the icon to match.
            switch (loopMode)
            {
                case Common.LoopMode.ShuffleMode:
                    loopImg.Source = new BitmapImage(new Uri("Img/ic_Playlist_loop.png", UriKind.Relative));
                    loopMode = Common.LoopMode.ListMode;
                    break;
                case Common.LoopMode.ListMode:
                    loopImg.Source = new BitmapImage(new Uri("Img/ic_Shuffle.png", UriKind.Relative));
                    loopMode = Common.LoopMode.ShuffleMode;
                    break;
            }
        }

        private void playImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            count = 5;
            // While playing, the timer is disposed to pause. Otherwise playOrPause creates a new
            // one. countIndex is not reset here.
            if (play)
            {
                if (t != null)
                {
                    t.Dispose();
                    t = null;
                }
                playImg.Source = new BitmapImage(new Uri("Img/ic_play.png", UriKind.Relative));
                play = false;
            }
            else
            {
                playOrPause();
                playImg.Source = new BitmapImage(new Uri("Img/ic_pause.png", UriKind.Relative));
                play = true;
            }
        }

        private void settingImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            count = 5;
            // Shows or collapses the interval panel.
            if (timeView.Visibility == Visibility.Visible)
            {
                timeView.Visibility = Visibility.Collapsed;
            }
            else
            {
                timeView.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 运用Timer类创建计时器
        /// </summary>
        private void playOrPause()
        {
            // Any earlier timer is disposed first so only one slideshow timer runs.
            if (t != null)
            {
                t.Dispose();
                t = null;
            }

            // A one-second tick. Elapsed runs on a thread-pool thread, so theout sends UI work
            // through Dispatcher.Invoke.
            t = new System.Timers.Timer(1000);//实例化Timer类，设置间隔时间为1000毫秒  
            t.Elapsed += new System.Timers.ElapsedEventHandler(theout);//到达时间的时候执行事件  
            t.AutoReset = true;//设置是执行一次（false）还是一直执行计时器（true）  
            t.Enabled = true;//是否启动启动计时器  
        }

        /// <summary>  
        /// 到时间要执行的方法  
        /// </summary>  
        public void theout(object source, System.Timers.ElapsedEventArgs e)
        {
            // Counts ticks until durTime is reached. With durTime 5000, ticks 1 to 4 return early
            // and tick 5 resets the count and advances.
            countIndex++;
            if (countIndex < durTime / 1000)
            {
                return;
            }
            countIndex = 0;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                switch (loopMode)
                {
                    case Common.LoopMode.ShuffleMode:
                        // Seeded with the current second. Next increments nowIndex after this, so
                        // the image shown is the pick plus one, or two past the current image when
                        // the pick equals it. For example, with 5 images, nowIndex 1 and pick 3,
                        // image 4 is shown.
                        Random random = new Random(DateTime.Now.Second);
                        int nextIndex = random.Next(0, imgControlList.Count);
                        if (nowIndex == nextIndex) nowIndex = nowIndex + 1;

                        else nowIndex = nextIndex;
                        Next();
                        break;
                    case Common.LoopMode.ListMode:
                        // List mode advances one image, wrapping at the end.
                        Next();
                        break;
                }
            }));
        }

        #region grid 重新布局
        void showOverlay()
        {
            // Shows the menu without timeView and restarts a one-second countdown from 5.
            surfaceScrollViewer.Visibility = Visibility.Visible;
            nameLabel.Visibility = Visibility.Visible;
            dock1.Visibility = Visibility.Visible;
            dock2.Visibility = Visibility.Visible;
            btnStackPanel.Visibility = Visibility.Visible;
            // The previous countdown timer is stopped so only one ticks.
            if (_myTimer != null)
            {
                _myTimer.Stop();
                _myTimer = null;
            }
            _myTimer = new DispatcherTimer();
            _myTimer.Tick += new EventHandler(MyTimerTick);
            _myTimer.Interval = new TimeSpan(0, 0, 0, 1);

            count = 5;
            _myTimer.Start();
        }
        #endregion

        #region 定时器实现计时
        /// <summary>
        /// _myTimer drives the overlay hide countdown. timer debounces strip scrolling.
        /// </summary>
        private DispatcherTimer _myTimer;
        private DispatcherTimer timer;

        private void MyTimerTick(object sender, EventArgs e)
        {
            if (isEnable)
            {
                // Starting from 5, the overlay hides on the fifth one-second tick unless a handler
                // resets count.
                count--;
            }

            if (count == 0)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    surfaceScrollViewer.Visibility = Visibility.Hidden;
                    nameLabel.Visibility = Visibility.Hidden;
                    dock1.Visibility = Visibility.Hidden;
                    dock2.Visibility = Visibility.Hidden;
                    btnStackPanel.Visibility = Visibility.Hidden;
                    timeView.Visibility = Visibility.Hidden;
                }));
                //关闭_myTimer对象，如果不关闭，会一直出现执行MyTimerTick方法
                if (_myTimer != null)
                {
                    // Stopping here keeps count from going below zero and ticking forever.
                    _myTimer.Stop();
                }
            }
        }
        #endregion
        /// <summary>
        /// File list given by the second constructor and read by Init.
        /// </summary>
        private System.Collections.Generic.List<System.IO.FileInfo> _Lfile;
        //接收数据方法
        public void ReceiveData()
        {
            // If binding the port fails, udpClient stays null, the first Receive throws, and the
            // loop ends.
            UdpClient udpClient = null;
            // 该处的端口与调用类的端口一致
            try
            {
                udpClient = new UdpClient(ConnectPort);
            }
            catch 
            {

            }
            IPEndPoint RemoteIpEndPoint = null;
            // Runs until a receive error, processing one datagram per pass.
            while (true)
            {
                try
                {
                    // 接收调用类发送来的信息
                    byte[] receiveBytes = udpClient.Receive(ref RemoteIpEndPoint);
                    // Decoded with the system default encoding.
                    receiveString = Encoding.Default.GetString(receiveBytes);
                    if (receiveString == null || receiveString.Trim().Length == 0) continue;
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                      try
                      {
                        // Fields are split on '*'. crs[1] is left, crs[3] is width and crs[4] is
                        // height, while crs[2] only takes part in the >= 0 check. crs[5] splits on
                        // '$' into a list file path, a main image list file path and a focus
                        // index.
                        string[] crs = receiveString.Split('*');

                        string[] tempArr = crs[5].Split('$');
                        string text = File.ReadAllText(tempArr[0]);


                        // Window geometry changes only when all four numeric fields are
                        // non-negative.
                        if (int.Parse(crs[1]) >= 0 && int.Parse(crs[2]) >= 0 && int.Parse(crs[3]) >= 0 && int.Parse(crs[4]) >= 0)
                        {
                            //4K屏幕下宽度与位置减半
                            if (screenWidth > 1920)
                            {
                                // On screens wider than 1920, left and width are halved and height
                                // is fixed at 1080. For example, 3840 and 3840 become Left 1920
                                // and Width 1920.
                                Left = int.Parse(crs[1]) == -1 ? this.Left : (int.Parse(crs[1]) / 2);
                                Width = int.Parse(crs[3]) == -1 ? this.Width : (int.Parse(crs[3]) / 2);
                                Height = 1080;
                            }
                            else
                            {
                                LogHelper.WriteLog($"ReceiveData--非4K屏幕 ");
                                Left = int.Parse(crs[1]) == -1 ? this.Left : int.Parse(crs[1]);
                                Width = int.Parse(crs[3]) == -1 ? this.Width : int.Parse(crs[3]);
                                Height = int.Parse(crs[4]) == -1 ? this.Height : int.Parse(crs[4]);
                            }
                        }

                        //显示时间
                        Console.WriteLine(DateTime.Now.ToLongTimeString() + "----1");
                        //显示主图
                        string text2 = File.ReadAllText(tempArr[1]);//筛选到的图片-临时文件
                        // Splitting on both '\r' and '\n' leaves empty entries between CRLF lines,
                        // but the first entry is still the first line.
                        string[] arrMain = text2.Split(Environment.NewLine.ToCharArray());
                        Console.WriteLine(DateTime.Now.ToLongTimeString() + "----2");
                        // The first listed image is decoded 100 px wide on a separate STA thread
                        // as a quick preview. Freeze lets the dispatcher use it.
                        Thread t = new Thread(
                            () =>
                            {
                                if (arrMain.Length > 0)
                                {
                                    BitmapImage imageMain = new BitmapImage();
                                    try
                                    {
                                        imageMain.BeginInit();
                                        imageMain.DecodePixelWidth = 100;//将图片进行变小处理 防止读取图片时硬盘加载卡较长时间
                                        imageMain.UriSource = new Uri(arrMain[0], UriKind.Absolute);
                                        imageMain.EndInit();
                                        imageMain.Freeze();//保存起来方便以后直接用（内存中）释放死锁 以减少CPU利用率
                                    }
                                    catch (Exception)
                                    {
                                        LogHelper.WriteLog($"ReceiveData文件不存在");
                                        imageMain = new BitmapImage(new Uri(defaultImgPath, UriKind.RelativeOrAbsolute));
                                        imageMain.Freeze();
                                    }

                                    // Applies the preview and resets the main view the same way
                                    // focusIndex does.
                                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                    {
                                        ImageBrush brush1 = new ImageBrush(imageMain);
                                        brush1.Stretch = System.Windows.Media.Stretch.Uniform;
                                        scatterViewItem.Background = brush1;
                                        //图片名称
                                        nameLabel.Content = System.IO.Path.GetFileName(arrMain[0]);
                                        //以屏幕中间为轴显示主图
                                        scatterViewItem.Center = new System.Windows.Point(this.Width * (1920 / 2) / 1920, (1080 / 2));
                                        /* **    全屏旋转缩放设置   **  */
                                        scatterViewItem.CanMove = false;
                                        scatterViewItem.CanRotate = false;
                                        scatterViewItem.CanScale = false;
                                        scatterViewItem.Orientation = 0;
                                        scatterViewItem.Width = this.Width;
                                        scatterViewItem.Height = 1080;

                                        canSwitch = false;
                                    }));
                                }
                            }
                            );
                        t.SetApartmentState(ApartmentState.STA);
                        t.IsBackground = true;
                        t.Start();

                        // A 300 ms timer that disables itself on its first tick, so the list
                        // rebuild runs once after the preview starts.
                        DispatcherTimer timer = new DispatcherTimer();
                        timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
                        timer.Tick += (s, e1) =>
                        {
                            timer.IsEnabled = false;

                            // paths is replaced by the received list. addImageList filters by
                            // extension, and blank entries from the CRLF split are skipped.
                            paths.Clear();//每次执行这个任务的时候，清空掉之前保存的路径
                            string[] arr = text.Split(Environment.NewLine.ToCharArray());
                            for (int i = 0; i < arr.Length; i++)
                            {
                                if (arr[i].Trim().Length == 0) continue;
                                addImageList(arr[i]);
                            }

                            Console.WriteLine(DateTime.Now.ToFileTimeUtc());
                            // nowIndex is set before loadImg, so loadImg's focusIndex replaces the
                            // preview with the full image at that index.
                            nowIndex = int.Parse(tempArr[2]);
                            loadImg(paths);
                            // Brings the window to the foreground after each received list.
                            Activate();
                        };
                        timer.IsEnabled = true;
                      }
                      catch (Exception ex)
                      {
                        // Parse and file errors are written to the console, and the receive loop
                        // continues.
                        Console.WriteLine(ex.Message);
                      }

                    }));
                }
                catch (Exception er)
                {
                    // A receive failure ends the loop and the thread.
                    Console.WriteLine(er.Message);
                    break;
                }
            }
        }

        /// <summary>
        /// UDP/usb数据方法，筛选合适图片
        /// </summary>
        /// <param name="ff"></param>
        private void addImageList(string ff)
        {
            // The path is kept as given if its lowercased extension is in imgType.
            FileInfo file = new FileInfo(ff);
            string extstr = file.Extension.ToLower();
            if (imgType.Contains(extstr))
            {
                paths.Add(ff);
            }

        }

        /// <summary>
        /// 监听窗口大小改变，修改UI
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A maximized window is forced to 1920 wide.
            if (this.WindowState == WindowState.Maximized)
            {
                this.Width = 1920;
            }
            try
            {
                // Child 0 is loadImg's leading spacer. Width/2 - 120 lets the first 240 px
                // thumbnail reach the centre, for example 1920 gives 840. An empty strip throws
                // here and is ignored.
                Rectangle rect = (Rectangle)stackPanel.Children[0];
                rect.Width = this.Width / 2 - 120;
            }
            catch
            {

            }
            // Keeps the main item at a 1920:1080 ratio, for example width 960 gives height 540.
            scatterViewItem.Height = 1080 * this.Width / 1920;
            allView.Width = this.Width;
            scatterViewItem.Width = this.Width;
            scatterViewItem.Center = new System.Windows.Point(this.Width / 2, this.Height / 2);
            // Below 720 px (960/2 + 240) the interval panel aligns right. Otherwise its left
            // margin is 1030 - (1920 - Width)/2, for example 710 at width 1280.
            if (this.Width < 960 / 2 + 240)
            {
                timeView.HorizontalAlignment = HorizontalAlignment.Right;
                timeView.Margin = new Thickness(0, 0, 0, 130);
            }
            else
            {
                timeView.HorizontalAlignment = HorizontalAlignment.Left;
                timeView.Margin = new Thickness(1030 - (1920 - this.Width) / 2, 0, 0, 130);
            }
        }

        /// <summary>
        /// 监听滚动框滚动
        /// </summary>
        private void scrList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Each scroll event replaces the pending timer, so thumbnails load one second after
            // scrolling stops.
            count = 5;
            if (timer != null)
            {
                timer.IsEnabled = false;
                timer = null;
            }
            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            timer.Tick += (object s, EventArgs e1) =>
            {
                timer.IsEnabled = false;

                //执行的时候根据index加载图片
                int index = (int)(this.surfaceScrollViewer.HorizontalOffset / 256);
                if (imgControlList.Count <= index)
                {
                    return;
                }
                //加载下标index前后各5张图片
                int total = 0;
                // Loads from index-5, clamped to 0, up to index+5, clamped to Count. For example,
                // index 3 with 10 images loads items 0 to 7.
                if (imgControlList.Count - index >= 5)
                {
                    total = index + 5;
                }
                else
                {
                    total = imgControlList.Count;
                }
                index = index - 5;
                if (index < 0)
                {
                    index = 0;
                }
                List<ImgControl> listt = new List<ImgControl>();
                for (int i = index; i < total; i++)
                {
                    ImgControl tmpImgControl = imgControlList[i];
                    // Thumbnails already loaded are skipped.
                    if (tmpImgControl.getUiFinish()) continue;//已经显示就跳过
                    listt.Add(tmpImgControl);
                }
                // Files are read and decoded at 240x130 on a background STA thread so scrolling
                // does not block the UI.
                Thread t = new Thread(
                        () =>
                        {
                            //异步加载UI
                            foreach (ImgControl imgControl in listt)
                            {
                                //image加载
                                try
                                {
                                    BitmapImage image = new BitmapImage();
                                    image.BeginInit();
                                    byte[] data = System.IO.File.ReadAllBytes(imgControl.getImgSource());//真正的加载文件操作
                                    if (data.Length == 0)
                                    {
                                        // Empty files are skipped and left unloaded.
                                        continue;
                                    }
                                    MemoryStream stream = new MemoryStream(data);
                                    image.StreamSource = stream;
                                    image.DecodePixelWidth = 240;
                                    image.DecodePixelHeight = 130;
                                    image.EndInit();
                                    image.Freeze();//保存起来方便以后直接用（内存中）释放死锁 以减少CPU利用率
                                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                    {
                                        // Checked again on the UI thread in case another load
                                        // finished first.
                                        if (!imgControl.getUiFinish())
                                        {
                                            imgControl.imgBtnBg.Source = image;
                                            imgControl.setUiFinish(true);
                                        }
                                    }));
                                }
                                catch (Exception)
                                {
                                    LogHelper.WriteLog($"scrList_ScrollChanged文件不存在{imgControl.getImgSource()}");
                                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                    {
                                        // On failure, the control's path and image both switch to
                                        // the default image.
                                        imgControl.setImgSource(defaultImgPath);
                                        imgControl.setBitmapImage(new BitmapImage(new Uri(defaultImgPath, UriKind.RelativeOrAbsolute)));
                                    }));
                                }
                            }

                        }
                        );
                t.SetApartmentState(ApartmentState.STA);
                t.IsBackground = true;
                t.Start();
            };
            timer.IsEnabled = true;
        }

        /// <summary>
        /// 插拔设备时，刷新图片
        /// </summary>
        public const int WM_DEVICECHANGE = 537;
        /// <summary>
        /// Device event codes compared against wParam in DeveiceChanged.
        /// </summary>
        public const int DBT_DEVICEARRIVAL = 32768;
        public const int DBT_DEVICEREMOVECOMPLETE = 32772;
        /// <summary>
        /// Slideshow timer created by playOrPause and disposed on pause.
        /// </summary>
        System.Timers.Timer t;
        Thread recThread;
        private IntPtr DeveiceChanged(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            // On device arrival or removal, only paths that still exist are kept. The strip is
            // rebuilt, or the window closes when none remain.
            if (msg == WM_DEVICECHANGE)
            {
                switch (wParam.ToInt32())
                {
                    case DBT_DEVICEARRIVAL:
                    case DBT_DEVICEREMOVECOMPLETE:
                        List<string> ls = new List<string>(paths);
                        paths.Clear();
                        foreach (string path in ls)
                            if (File.Exists(path))
                                paths.Add(path);  //筛选掉已经不存在的图片路径

                        // The strip is cleared before the Close branch so no controls for removed
                        // files remain.
                        stackPanel.Children.Clear();
                        rectList.Clear();
                        imgControlList.Clear();
                        if (paths.Count == 0)
                        {
                            this.Close();
                        }
                        else
                        {
                            loadImg(paths); //重新导入
                        }
                        break;
                }
            }
            // handled is left false, so the message keeps its default processing.
            return IntPtr.Zero;
        }

        /// <summary>
        /// 点击退出按钮
        /// </summary>
        private void exitbutton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
