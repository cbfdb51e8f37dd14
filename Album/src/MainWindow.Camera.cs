/*
 * Handles the main window's camera launch, multi-select buttons, exit and minimize actions. The
 * snap touch handler lists DirectShow video input devices and, if it finds any, opens a Photo
 * window; otherwise, or on any exception, it shows a MyNotification error through the window's
 * dispatcher. The select-all and cancel-all handlers keep each item's checkbox state in step with
 * the shared CurrentMultSelectItem list. The exit touch pair swaps the button image, asks for
 * confirmation, and on confirmation kills helper processes, stops sharing and ends the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DirectShowLib;
using Album.util;
using Album.common;
using Album.customXaml;
using Album.customEnum;
namespace Album
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, IMailShareCallback
    {
        public static string saveFilePath = @"D:\SydeRixResource\HiTimeCamera\DCIM";
        public static MainWindow _instance = null;

        public static string SerialPortPath = @"C:\Program Files (x86)\HiRegistrationService";
        public static string SerialPortName = "HiRegistrationService";

        #region 确保行为一致性的必须属性

        public static string localNetIp = "127.0.0.1";

        public static string wifiName = "123456";

        public static string wifiPassword = "123456";

        #endregion

        #region 泛型支持
        private List<FileInfo> _L_FInfo;
        public List<FileInfo> L_FInfo
        {
            get { return _L_FInfo; }
            set { _L_FInfo = value; }
        }
        #endregion

        #region 获取所有摄像头
        /// <summary>
        /// Returns an empty array when no camera is attached, and Snap_MouseDown relies on that
        /// Length to choose between opening the camera and showing an error.
        /// </summary>
        public DsDevice[] GetVideoDevices()
        {
            DsDevice[] videoDevices = GetDevices(FilterCategory.VideoInputDevice);
            return videoDevices;
        }
        private DsDevice[] GetDevices(Guid filterCategory)
        {
            // The identity Select plus ToArray turns the device enumeration into a fresh array, so
            // callers can read Length.
            return DsDevice.GetDevicesOfCat(filterCategory).Select(d => d).ToArray();
        }
        #endregion

        #region 拍照按钮的触控处理
        private void Snap_MouseDown(object sender, TouchEventArgs e)
        {
            // Timestamps at the start and end of the handler let the log show how long device
            // detection and window creation took.
            LogHelper.WriteLog("时间1" + DateTime.Now.ToString());
            try
            {
                // Press feedback is set before the device query, so it shows even when no camera
                // is found or an exception follows.
                CommonMethods.SetStoryboard(Snap, "/drawable/Album_SnapMDown.png", this);

                DsDevice[] videoDevices = GetVideoDevices();
                if (videoDevices.Length > 0)
                {
                    LogHelper.WriteLog("检测到" + videoDevices.Length + "个摄像头");
                    // Each touch with a camera present creates and shows a new Photo window, with
                    // its bottom control panel forced visible through a nested object initializer.
                    new customXaml.Photo()
                    {
                        BottomControlPanel =
                        {
                            Visibility = Visibility.Visible
                        }
                    }.Show();
                }
                else
                {
                    MyNotification mn = MyNotification.getInstence();
                    mn.SetDefaultSettings();
                    LogHelper.WriteLog(DateTime.Now + ":没有检测到摄像头");
                    // Invoke runs the error tip synchronously on this window's dispatcher, with
                    // the window passed as the notification's owner.
                    this.Dispatcher.Invoke(new Action(() => ErrorTips("没有检测到摄像头", mn)));
                }
            }
            catch (Exception ex)
            {
                // Failures from device enumeration or from building the Photo window both land
                // here; the user sees a generic failure tip, and only the exception message is
                // logged.
                MyNotification mn = MyNotification.getInstence();
                mn.SetDefaultSettings();
                this.Dispatcher.Invoke(new Action(() => ErrorTips("打开摄像头失败", mn)));
                LogHelper.WriteLog(ex.Message);
            }
            LogHelper.WriteLog("时间2" + DateTime.Now.ToString());
        }

        /// <summary>
        /// 显示错误提示
        /// </summary>
        private void ErrorTips(string msg, MyNotification mn)
        {
            mn.showErrorMessage(msg, this);
        }

        /// <summary>
        /// Enumerates the same video input category through AForge instead of DirectShowLib.
        /// </summary>
        private AForge.Video.DirectShow.FilterInfoCollection getVideoDevices()
        {
            AForge.Video.DirectShow.FilterInfoCollection videoDevices = new AForge.Video.DirectShow.FilterInfoCollection(AForge.Video.DirectShow.FilterCategory.VideoInputDevice);
            return videoDevices;
        }
        #endregion

        private void mybu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            NewFolderDialog newFolder = new NewFolderDialog();
            newFolder.Owner = this;
            newFolder.Show();
        }

        private void Button_AllSelect(object sender, RoutedEventArgs e)
        {
            // The list is cleared first, so repeated clicks do not add duplicates: with 5 items,
            // two clicks still leave 5 entries, not 10.
            CurrentMultSelectItem.Clear();
            foreach (var item in Current_PageType.myRes)
            {

                item.setShowCb(true);
                item.setChecked(true);
                CurrentMultSelectItem.Add(item);
            }
        }

        private void Button_CancelAll(object sender, RoutedEventArgs e)
        {
            // Unchecks every item but does not hide the checkboxes, so the page stays in
            // multi-select mode with an empty selection.
            foreach (var item in Current_PageType.myRes)
            {
                item.setChecked(false);
            }
            CurrentMultSelectItem.Clear();
        }
        //退出多选
        private void Quit_MultSelect(object sender, RoutedEventArgs e)
        {
            ((RadioButton)sender).IsChecked = false;
            // The sender is unchecked first so the radio button can be clicked again later.
            SingleButtonClick();
        }

        //瀑布流视图相关操作
        #region ShowWaterFall_Button_Click

        private void ShowWaterFall_Button_Click(object sender, RoutedEventArgs e)
        {
        } /*end ShowWaterFall_Button_Click*/

        #endregion

        //时间轴视图相关操作
        #region ShowTimeLine_Button_Click

        private void ShowTimeLine_Button_Click(object sender, RoutedEventArgs e)
        {
            switch (layoutType)
            {

                case LayoutType.ALBUM_WATERFALL:

                    break;
                case LayoutType.ALBUM_TIME_LINE:
                    break;
                default:
                    break;

            }
        } /*end ShowTimeLine_Button_Click*/

        #endregion

        #region exit_TouchDown 和 exit_TouchUp
        private void exit_TouchDown(object sender, TouchEventArgs e)
        {
            // Capturing the touch makes TouchUp reach this button even if the finger slides off
            // before lifting.
            exit.CaptureTouch(e.TouchDevice);
            ExitImage.Source = new BitmapImage(new Uri("/drawable/Exit_Click.png", UriKind.RelativeOrAbsolute));
        }
        private void exit_TouchUp(object sender, TouchEventArgs e)
        {
            exit.ReleaseTouchCapture(e.TouchDevice);
            ExitImage.Source = new BitmapImage(new Uri("/drawable/exit.png", UriKind.RelativeOrAbsolute));
            LogHelper.WriteLog("退出程序");
            // The dialog is shown without blocking; the exit steps run only from its sure
            // callback.
            DialogYesOrNo dyn = new DialogYesOrNo();
            dyn.sure += () =>
            {
                try
                {
                    // Helper processes are killed by name before the window closes, so they do not
                    // keep running after the album exits.
                    killProcess("MediaVideo");
                    killProcess("HiImageViewer");
                    killProcess("obs64");
                    stopShareBat();
                    this.Close();

                    // Environment.Exit ends the process with exit code 0.
                    System.Environment.Exit(0);                   
                    System.Windows.Application.Current.Shutdown();
                }
                catch (Exception ex)
                {
                    // If any cleanup step throws, the message is logged and the same
                    // close-and-exit sequence still runs.
                    LogHelper.WriteLog(ex.Message);
                    this.Close();
                    System.Environment.Exit(0);
                    System.Windows.Application.Current.Shutdown();
                }
            };
            dyn.cancel += () =>
            {
                dyn.Close();
                dyn = null;
            };
            // Setting Owner keeps the confirmation dialog tied to the main window.
            dyn.Owner = this;
            dyn.Show("确定要退出吗？");
        }
        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void MinMouseUp(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        #endregion
    }
}
