/*
 * Shows a touch window that asks which removable storage device to import from, then opens the
 * InsertImg picker and copies the chosen images and videos into an album folder. GetInstance
 * stores the device list, layout and target folder in static fields and returns the single shared
 * window. On Loaded, that stored device list either preselects the only device or fills the panel
 * with radio buttons. Import passes the selection to InsertImg and subscribes addImage to its
 * insertImage event. A lift of the finger outside a five-finger gesture closes the window after a
 * short delay.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Surface.Presentation.Controls;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using Album.UI;
using Album.customXaml;
using Album.customEnum;

namespace Album
{
    /// <summary>
    /// 导入提示
    /// </summary>
    public partial class ImportNotice : Window
    {
        /// <summary>
        /// 实例
        /// </summary>
        public static ImportNotice _instance = null;

        /// <summary>
        /// Set by Grid_PreviewTouchUp and read by Grid_TouchUp, so a five-finger lift is kept from
        /// closing the window.
        /// </summary>
        private bool isFiveFingerOper = false;

        /// <summary>
        /// Touch-downs counted since the last preview touch-up.
        /// </summary>
        private int figurecount = 0;

        /// <summary>
        /// Static so GetInstance can set it before the window exists; LoadUsbDevice reads it once
        /// the window has loaded.
        /// </summary>
        private static List<string> devices;

        /// <summary>
        /// 当前布局
        /// </summary>
        private static LayoutType layoutType = LayoutType.ALBUM_TIME_LINE;

        /// <summary>
        /// 当前路径
        /// </summary>
        private static string selectPath = "";

        /// <summary>
        /// Drive path used by Import; it stays null until one device is given or a radio button is
        /// checked, and an empty selection makes Import show the no-disk notification.
        /// </summary>
        private string selectDevice;

        /// <summary>
        /// 初始化
        /// </summary>
        public ImportNotice()
        {
            InitializeComponent();

            // The device buttons need the named template parts, so they are built once the window
            // has loaded.
            this.Loaded += ImportNotice_Loaded;
        }

        /// <summary>
        /// 加载方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImportNotice_Loaded(object sender, RoutedEventArgs e)
        {
            LoadUsbDevice(devices);
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <param name="usbDevices"></param>
        /// <param name="currType"></param>
        /// <param name="selectFolder"></param>
        /// <returns></returns>
        public static ImportNotice GetInstance(List<string> usbDevices, LayoutType currType, string selectFolder)
        {
            // The statics are overwritten on every call, even when the existing window is
            // returned.
            devices = usbDevices;
            layoutType = currType;
            selectPath = selectFolder;

            if (_instance == null)
            {
                _instance = new ImportNotice();
            }

            return _instance;
        }

        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="devices"></param>
        private void LoadUsbDevice(List<string> devices)
        {
            // With exactly one device no choice is shown. Zero devices take the else branch,
            // leaving an empty panel and no selection.
            if (devices.Count == 1)
            {
                noticeLab.Content = "是否打开存储设备";
                devicePanel.Visibility = System.Windows.Visibility.Hidden;

                selectDevice = devices[0];
            }
            else
            {
                DriveInfo[] allUsb = DriveInfo.GetDrives();

                noticeLab.Content = "请选择您要导入的存储设备";
                devicePanel.Visibility = System.Windows.Visibility.Visible;

                foreach (var device in devices)
                {
                    MyImageRadioButton rb = new MyImageRadioButton();
                    devicePanel.Children.Add(rb);

                    // The caption, tag, image and border handlers are set only when the button
                    // raises Applied, not when it is created.
                    rb.Applied += (o, e) =>
                    {
                        // The device string must equal a DriveInfo.Name, for example "E:\", to
                        // find its volume label.
                        rb.Content = allUsb.Where(x => x.Name == device).SingleOrDefault().VolumeLabel;
                        rb.Tag = device;
                        rb.ImageSource = new BitmapImage(new Uri("/drawable/Udisk.png", UriKind.RelativeOrAbsolute));
                        // This handler stores the device. The lambda below only draws a 5-pixel
                        // teal border on the checked button, and Unchecked clears it again.
                        rb.Checked += rb_Checked;
                        rb.Background = Brushes.Green;
                        rb.CornerRadius = new CornerRadius(3);
                        rb.textBlock.Margin = new Thickness() { Bottom = -20 };

                        rb.Checked += (s, eve) => { 
                            rb.border.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00AAA6"));
                            rb.border.BorderThickness = new Thickness(5);
                        };

                        rb.Unchecked += (s, eve) => { 
                            rb.border.ClearValue(Control.BorderBrushProperty);
                            rb.border.ClearValue(Control.BorderThicknessProperty); 
                        };
                    };
                }
            }
        }

        private void rb_Applied(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// 单选选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rb_Checked(object sender, RoutedEventArgs e)
        {
            var rb = (sender as RadioButton);
            selectDevice = rb.Tag.ToString();
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 导入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Import_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(selectDevice))
            {
                // The first argument is an empty message, so the notification image alone tells
                // the user that no disk is selected.
                MyNotification.getInstence().showMessage("", "/drawable/ImportFailed_NoDisk.png", MainWindow.GetInstance());
            }
            else
            {
                ((UIElement)e.Source).ReleaseMouseCapture();
                Close();

                var newWindow = InsertImg.GetInstance(selectDevice, layoutType, selectPath);
                // Removing the handler before adding it means that, if GetInstance returns a
                // window that already has the handler, addImage is not subscribed twice and files
                // are not copied twice.
                newWindow.insertImage -= addImage;
                newWindow.insertImage += addImage;
                newWindow.Show();
            }
        }

        /// <summary>
        /// 添加图片
        /// </summary>
        /// <param name="srcPaths"></param>
        /// <param name="aimPath"></param>
        private void addImage(List<string> srcPaths, string aimPath)
        {
            // Ensures a trailing separator so that names can be added by plain concatenation, for
            // example "D:\Album" becomes "D:\Album\".
            if (aimPath[aimPath.Length - 1] != Path.DirectorySeparatorChar)
            {
                aimPath = aimPath + Path.DirectorySeparatorChar;
            }

            if (!Directory.Exists(aimPath))
            {
                Directory.CreateDirectory(aimPath);
            }

            foreach (var src in srcPaths)
            {
                // A folder is copied as a subfolder of the same name. Only its top-level files
                // with an image or video extension are passed to the recursive call, so deeper
                // subfolders are not copied. For example, "E:\DCIM" with target "D:\Album\" copies
                // into "D:\Album\DCIM\".
                if (Directory.Exists(src))
                {
                    var dirInfo = new DirectoryInfo(src);
                    var fileInfo = dirInfo.GetFiles().Where(x => GlobalConst.imgType.Contains(x.Extension) || GlobalConst.videoType.Contains(x.Extension)).ToList();
                    var insFilePath = fileInfo.Select(x => x.FullName).ToList();
                    addImage(insFilePath, aimPath + Path.GetFileName(src));
                }
                else
                {
                    // The third argument of File.Copy is true, so a file with the same name in the
                    // target is overwritten.
                    File.Copy(src, aimPath + Path.GetFileName(src), true);
                }
            }
        }

        private void Grid_TouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // The flag is used for one touch-up only: it is cleared here, so the next ordinary
            // lift closes the window.
            if (!isFiveFingerOper)
            {
                CloseWindow();
            }
            else
            {
                isFiveFingerOper = false;
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (_instance != null)
            {
                // Clearing the singleton makes the next GetInstance build a new window.
                _instance = null;
            }
        }

        /// <summary>
        /// 动画结束
        /// </summary>
        private void CloseWindow()
        {
            if (_instance != null)
            {
                //动画结束
                DispatcherTimer timer = new DispatcherTimer();
                // Closing is delayed by 200 ms, presumably so a close animation can finish.
                timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                timer.Tick += (s, e1) =>
                {
                    // Stopping the timer first means Tick runs only once and Close is called only
                    // once.
                    timer.Stop();
                    timer = null;

                    this.Close();
                };
                timer.Start();
            }

        }

        private void Grid_PreviewTouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // Preview touch events run before Grid_TouchUp, so this count is already known when
            // the close decision is made.
            figurecount++;
        }

        private void Grid_PreviewTouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // The count is checked on the first lift and then reset. A count of 0 is also a
            // multiple of 5, so later lifts also set the flag: 5 fingers down gives 5, then the
            // next lift sees 0, so all five lifts count as five-finger.
            if (figurecount % 5 == 0)
            {
                isFiveFingerOper = true;
            }
            else
            {
                isFiveFingerOper = false;
            }

            figurecount = 0;
        }
    }
}
