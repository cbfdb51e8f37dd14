using JalteLor.CustomEnum;
using JalteLor.ToastXaml;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace JalteLor
{
    /// <summary>
    /// 底部工具栏的橡皮擦菜单（eraserGrid）：区域擦除、清屏，以及选择模式的切换
    /// </summary>
    public partial class ControlEraser : UserControl
    {
        private DispatcherTimer selectEraserTimer = null;
        private bool clearDownFlag = false;

        public ControlEraser()
        {
            InitializeComponent();
            // As on the desktop-notes toolbar: a press on the canvas cancels the 3-second fallback
            // so an erase in progress is not cut off, and the release returns to the pen.
            MainWindow.GetInstance().mainInkCanvas.selectDown -= stopSelectEraserTimer;
            MainWindow.GetInstance().mainInkCanvas.selectDown += stopSelectEraserTimer;
            MainWindow.GetInstance().mainInkCanvas.selectUp -= selectEraserUp;
            MainWindow.GetInstance().mainInkCanvas.selectUp += selectEraserUp;
        }

        /// <summary>
        /// 区域擦除：the next area drawn on the canvas is erased. If the canvas is not pressed
        /// within 3 seconds, the pen comes back.
        /// </summary>
        private void eraserImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            eraserImgBg.Visibility = Visibility.Visible;
            MainWindow.GetInstance().mainInkCanvas.ManualUpWhileChangeMode();
            startSelectEraserTimer();
            MainWindow.GetInstance().tempCim = CurrentInkMode.ERASER;
            MainWindow.GetInstance().ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.SELECT_DELETE);
            MainWindow.GetInstance().WB_Bottom_Tool.selectImgBg.Visibility = Visibility.Collapsed;
            Visibility = Visibility.Collapsed;
            e.Handled = true;
        }

        private void startSelectEraserTimer()
        {
            stopSelectEraserTimer();
            selectEraserTimer = new DispatcherTimer();
            selectEraserTimer.Interval = new TimeSpan(0, 0, 0, 3);
            selectEraserTimer.Tick += (s, e1) => selectEraserUp();
            selectEraserTimer.Start();
        }

        /// <summary>
        /// The erase ended (or timed out): back to the pen.
        /// </summary>
        private void selectEraserUp()
        {
            stopSelectEraserTimer();
            eraserImgBg.Visibility = Visibility.Hidden;
            MainWindow.GetInstance().ChangePen();
        }

        public void stopSelectEraserTimer()
        {
            if (selectEraserTimer != null)
            {
                selectEraserTimer.Stop();
                selectEraserTimer = null;
            }
        }

        /// <summary>
        /// 选择模式：called by the toolbar's select button and after a figure or a compass arc is
        /// placed, so that it can be picked up at once.
        /// </summary>
        public void selectImgDown()
        {
            eraserImgBg.Visibility = Visibility.Hidden;
            MainWindow.GetInstance().tempCim = CurrentInkMode.SELECT;
            MainWindow.GetInstance().ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.SELECT);
        }

        private void clearImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((FrameworkElement)sender).CaptureMouse();
            // The release only clears when the press began on this button.
            clearDownFlag = true;
            e.Handled = true;
        }

        private void clearImg_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!clearDownFlag)
                return;
            clearDownFlag = false;
            ((FrameworkElement)sender).ReleaseMouseCapture();
            MainWindow.GetInstance().ClearAllContent();
            MyNotification.getInstence().showMessage("清屏成功");
            Visibility = Visibility.Collapsed;
            e.Handled = true;
        }
    }
}
