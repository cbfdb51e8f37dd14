/*
 * Shows a dialog for copying chosen photo files and folders to a USB storage device. A single
 * static instance is got through GetInstance, which stores the device list and source paths in
 * static fields. The Loaded handler reads them to either preselect the only device or build one
 * radio button per device. Export_Click checks free space on the chosen drive, shows a spinning
 * indicator and copies on a background thread. onResult then returns to the UI thread to stop the
 * spinner, close the dialog and report the outcome over the main window.
 */
namespace Album
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Linq;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Threading;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Media.Animation;
    using Album.customXaml;
    using Album.util;
    using Microsoft.VisualBasic;
    using Album.UI;

    /// <summary>
    /// ExportNotice.xaml 的交互逻辑
    /// </summary>
    public partial class ExportNotice : Window
    {
        /// <summary>
        /// Set by GetInstance and cleared in Window_Closed, so a closed dialog is rebuilt on the
        /// next GetInstance call.
        /// </summary>
        public static ExportNotice _instance = null;
        /// <summary>
        /// Drive root names as matched against DriveInfo.Name, e.g. "E:\"; read when the window
        /// loads.
        /// </summary>
        private static List<string> devices = null;
        private static string[] exportFile = null;
        /// <summary>
        /// Set by Grid_PreviewTouchUp and consumed by Grid_TouchUp to decide whether a touch-up
        /// closes the dialog.
        /// </summary>
        private bool isFiveFingerOper = false;
        private int figurecount = 0;
        /// <summary>
        /// Destination root; empty until a device is preselected or a radio button is checked,
        /// which Export_Click treats as no selection.
        /// </summary>
        private string selectDevice;
        private Storyboard storyboard;
        private RadioButton CurrentRB = null;
        public ExportNotice()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ExportNotice_Loaded);
        }
        void ExportNotice_Loaded(object sender, RoutedEventArgs e)
        {
            LoadUsbDevice(devices);
        }
        /// <summary>
        /// The static fields are overwritten on every call, even when an existing instance is
        /// returned, so the values read later come from the latest call.
        /// </summary>
        public static ExportNotice GetInstance(List<string> usbDevices, string[] exportFilePath)
        {
            devices = usbDevices;
              exportFile = exportFilePath;
            if (_instance == null)
            {
                _instance = new ExportNotice();
            }
            return _instance;
        }
        private void LoadUsbDevice(List<string> devices)
        {
            // With one device there is nothing to choose, so it is selected directly and the
            // picker panel is hidden.
            if (devices.Count == 1)
            {
                noticeLab.Content = "是否保存到存储设备的根目录下";
                devicePanel.Visibility = Visibility.Hidden;
                DeviceGrid.Height = 250;
                exportBtn.Content = "确定";
                selectDevice = devices[0];
            }
            else
            {
                noticeLab.Content = "请选择您要导出的存储设备";
                devicePanel.Visibility = Visibility.Visible;
                exportBtn.Content = "导出";
                // Drive list taken once here; each button's label is looked up in it by root name.
                DriveInfo[] allUsb = DriveInfo.GetDrives();
                foreach (string device in devices)
                {
                    MyImageRadioButton rb = new MyImageRadioButton();
                    devicePanel.Children.Add(rb);
                    // The button's label, tag, image and styling are set in its Applied handler
                    // rather than right after creation.
                    rb.Applied += delegate(object o, EventArgs e)
                    {
                        rb.Content = allUsb.Where(x => x.Name == device).SingleOrDefault().VolumeLabel;
                        rb.Tag = device;
                        rb.ImageSource = new BitmapImage(new Uri("/drawable/Udisk.png", UriKind.RelativeOrAbsolute));
                        rb.Checked += new RoutedEventHandler(rb_Checked);

                        rb.Background = Brushes.Green;
                        rb.CornerRadius = new CornerRadius(3);
                        rb.textBlock.Margin = new Thickness() { Bottom = -20 };
                        // Falls back to a generic label when the volume has no label text.
                        if (string.IsNullOrEmpty(rb.textBlock.Text))
                        {
                            rb.textBlock.Text = "U盘";
                        }
                        // Checked has two handlers: rb_Checked records the selection, and this one
                        // draws a thick coloured border that Unchecked clears again.
                        rb.Checked += new RoutedEventHandler(
                            (s, eve) =>
                            {
                                rb.border.BorderBrush=new SolidColorBrush( (Color)ColorConverter.ConvertFromString("#00AAA6"));
                                rb.border.BorderThickness = new Thickness(5);
                            }
                            );
                        rb.Unchecked += new RoutedEventHandler(
                            (s, eve) =>
                            {
                                rb.border.ClearValue( MyImageRadioButton.BorderBrushProperty);
                                rb.border.ClearValue(MyImageRadioButton.BorderThicknessProperty);
                            }
                            );
                    };
                    }
            }
        }
        private void rb_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            // The Tag holds the drive root, which becomes the export destination.
            selectDevice = rb.Tag.ToString();
            CurrentRB = rb;
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Export_Click(object sender, RoutedEventArgs e)
        {
            // Three outcomes: nothing selected, enough space to start, or not enough space, where
            // the message names the chosen button's label when a button was checked.
            if (string.IsNullOrEmpty(selectDevice))
            {
                MyNotification.getInstence().showMessage("请选择导出的存储设备", this);
            }
            else if (CheckStoreSpace(exportFile, selectDevice))
            {
                ((UIElement)e.Source).ReleaseMouseCapture();
                // The device picker is swapped for the loading view, and Rotate disables backGrid,
                // so the dialog cannot be used until onResult closes it.
                loadShowView.Visibility = Visibility.Visible;
                DeviceGrid.Visibility = Visibility.Hidden;
                DeviceGrid.Height = 500;
                Rotate();
                Export(exportFile, selectDevice);
            }
            else
            {
                if (CurrentRB != null)
                {
                    MyNotification.getInstence().showMessage("保存失败,\"" + CurrentRB.Content + "\"存储空间不足", this);
                }
                else
                {
                    MyNotification.getInstence().showMessage("保存失败,目标磁盘存储空间不足", this);
                }
            }
        }
        /// <summary>
        /// Copies on an STA background thread so the UI keeps animating. The first exception stops
        /// all remaining paths, and the failure is both reported and logged. onResult is called
        /// from this thread and marshals itself onto the dispatcher.
        /// </summary>
        public void Export(string[] srcPath, string aimPath)
        {
            Thread thread;
            thread = new Thread(
                 delegate()
                 {
                     try
                     {
                         foreach (string path in srcPath)
                         {
                             ExportFile(path, aimPath);
                         }
                         onResult("导出成功", true);
                     }
                     catch (Exception ex)
                     {
                         onResult("导出失败: " + ex.Message, false);
                         LogHelper.WriteLog("导出失败：" + ex);
                     }
                 });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// Recursive copy. A folder is recreated under the destination by its own name, and files
        /// overwrite existing ones. For example, ExportFile("D:\pics", "E:\") calls
        /// ExportFile("D:\pics\a.jpg", "E:\pics"), which appends the separator, creates E:\pics\
        /// and copies the file to E:\pics\a.jpg.
        /// </summary>
        public void ExportFile(string srcPath, string aimPath)
        {
            // Ensures a trailing separator so that names are appended as child entries.
            if (aimPath[aimPath.Length - 1] != Path.DirectorySeparatorChar)
            {
                aimPath += Path.DirectorySeparatorChar;
            }
            if (!Directory.Exists(aimPath))
            {
                //防止父文件夹没有创建
                Directory.CreateDirectory(aimPath);
            }
            if (Directory.Exists(srcPath))
            {
                List<string> fileSystemInfos = Directory.GetFileSystemEntries(srcPath).ToList();
                foreach (string path in fileSystemInfos)
                {
                    ExportFile(path, aimPath + Path.GetFileName(srcPath));
                }
            }
            else
            {
                File.Copy(srcPath, aimPath + Path.GetFileName(srcPath), true);

            }
        }
        /// <summary>
        /// A touch-up that follows a five-finger gesture only clears the flag; any other touch-up
        /// closes the dialog.
        /// </summary>
        private void Grid_TouchUp(object sender, TouchEventArgs e)
        {
            if (!isFiveFingerOper)
            {
                CloseWindow();
            }
            else
                isFiveFingerOper = false;
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            if (_instance != null)
                _instance = null;
        }
        /// <summary>
        /// Closes after a 200 ms delay, and only while the instance is still registered. _instance
        /// is cleared in Window_Closed, so calling this after the dialog has closed does nothing.
        /// </summary>
        private void CloseWindow()
        {
            if (_instance != null)
            {
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                timer.Tick += new EventHandler(
                     (s, e1) =>
                     {
                         timer.Stop();
                         timer = null;
                         this.Close();
                     }
                    );
                timer.Start();
            }
        }
        /// <summary>
        /// Counts every finger that goes down until the next preview touch-up resets the count.
        /// </summary>
        private void Grid_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            figurecount++;
        }

        /// <summary>
        /// Example: one finger gives a count of 1, 1 % 5 is not 0, so the flag is false and the
        /// following TouchUp closes the window. Five fingers down give 5, so the flag is true. A
        /// count of 0 also gives true.
        /// </summary>
        private void Grid_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            if (figurecount % 5 == 0)
                isFiveFingerOper = true;
            else
                isFiveFingerOper = false;
            figurecount = 0;
        }
        /// <summary>
        /// Spins the loading image around its centre from 0 to 360 degrees in 2 s at speed ratio 2,
        /// which is one turn per second, repeating forever. It is begun as controllable so that
        /// onResult can remove it.
        /// </summary>
        public void Rotate()
        {
            storyboard = new Storyboard();
            DoubleAnimation myDoubleAnimation = new DoubleAnimation();
            RotateTransform MyRotateTransform = new RotateTransform(0, loading.Width / 2, loading.Height / 2);
            loading.RenderTransform = MyRotateTransform;
            storyboard.RepeatBehavior = RepeatBehavior.Forever;
            storyboard.SpeedRatio = 2;
            myDoubleAnimation.From = 0;
            myDoubleAnimation.To = 360;
            myDoubleAnimation.Duration = new Duration(new TimeSpan(0, 0, 2));
            Storyboard.SetTarget(myDoubleAnimation, loading);
            Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("RenderTransform.Angle"));
            storyboard.Children.Add(myDoubleAnimation);
            storyboard.Begin(loading, true);
            backGrid.IsEnabled = false;

        }
        /// <summary>
        /// Runs synchronously on the UI thread. It stops the spinner and closes this dialog before
        /// showing the notification over the main window. Success uses the OK icon and a fixed
        /// 334x130 inner size; failure uses the exclamation icon.
        /// </summary>
        public void onResult(string info, bool Successed)
        {
            this.Dispatcher.Invoke(new Action(() =>
                {
                    storyboard.Remove(loading);
                    this.Close();
                    Thread.Sleep(100);
                    if (Successed)
                    {
                        MyNotification notification1 = MyNotification.getInstence();
                        notification1.SetDefaultSettings();
                        notification1.icon.Source = new BitmapImage(new Uri("/drawable/popok.png", UriKind.RelativeOrAbsolute));
                        notification1.InnerGrid.Width = 334;
                        notification1.InnerGrid.Height = 130;
                        MyNotification.getInstence().showMessage(info, MainWindow.GetInstance());
                    }
                    else
                    {
                        MyNotification notification1 = MyNotification.getInstence();
                        notification1.SetDefaultSettings();
                        notification1.icon.Source = new BitmapImage(new Uri("/drawable/ExclamatoryMark.png", UriKind.RelativeOrAbsolute));
                        MyNotification.getInstence().showMessage(info, MainWindow.GetInstance());
                    }
                })
            );
        }
        /// <summary>
        /// Files count at full size. A folder counts only its top-level files whose extension is in
        /// the image or video type lists. Free space comes from the drive whose name equals the
        /// destination's path root. If the destination does not exist, free space is 0, so the
        /// check passes only when nothing was counted.
        /// </summary>
        private bool CheckStoreSpace(string[] srcPath, string aimPath)
        {
            long useSpace = 0;
            foreach (string path in srcPath)
            {
                if (File.Exists(path))
                {
                    FileInfo fileInfo = new FileInfo(path);
                    useSpace += fileInfo.Length;
                }
                else if (Directory.Exists(path))
                {
                    DirectoryInfo thisdir = new DirectoryInfo(path);
                    foreach (FileInfo file in thisdir.GetFiles())
                    {
                        if (GlobalConst.imgType.Contains(file.Extension) || GlobalConst.videoType.Contains(file.Extension))
                        {
                            useSpace += file.Length;
                        }
                    }
                }
            }
            long freeSpace = 0;
            if (Directory.Exists(aimPath))
            {
                string rootPath = Path.GetPathRoot(aimPath);
                DriveInfo driveInfo = DriveInfo.GetDrives().Where(x => x.Name == rootPath).First();
                freeSpace = driveInfo.TotalFreeSpace;
            }
            else
            {
                freeSpace = 0;
            }
            return freeSpace >= useSpace;
        }
    }
}
