/*
 * A settings window, kept as one shared instance, that shows and saves three switches: a clock, a
 * pen-point effect and single- or multi-person writing, plus a background-colour choice. showScset
 * reads the saved values into the fields and sets the on/off grids and radio buttons to match,
 * then shows the window. Each click flips a field, raises the matching event or sets a static flag
 * on GardeFenInkCanvas, and writes the new value back to config. The touch handlers keep a
 * five-finger touch from closing the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace JalteLor.ToastXaml
{
	public partial class ScanCodeSetting : Window
	{

		//主要是点击切换背景区域
		//更改画笔效果开关
        public event SHOWCLOCK showClock;

        /// <summary>
        /// Raised with the clicked radio button's Background brush, so the colour each button shows
        /// is the colour sent out.
        /// </summary>
        public event CHANGEBG changeBg;

        public event CHANGEPENPEAK changePenPeak;
    
        /// <summary>
        /// The shared instance behind getInstence and Exist; closing the window sets it back to
        /// null.
        /// </summary>
        static ScanCodeSetting scset;

        public delegate void CHANGEBG(System.Windows.Media.Brush brush);
        public delegate void CHANGEPENPEAK(bool hasPenPeak);
        public delegate void SHOWCLOCK(bool flag);

        /// <summary>
        /// Creates the window on first call and returns the same object until a close clears scset,
        /// after which a new window is built.
        /// </summary>
        public static ScanCodeSetting getInstence()
        {
            if (scset == null)
            {
                scset = new ScanCodeSetting();
            }
            return scset;
        }

        public static bool Exist()
        {
            if (scset == null) return false;
            else return true;
        }

        /// <summary>
        /// Runtime copies of the saved settings; showScset loads them and the click handlers flip
        /// them.
        /// </summary>
        private bool timeSwitchFlag = true;
        private bool isSingleWriteMode = false;
        private bool penFrontSwitchFlag = false;
        public ScanCodeSetting()
		{
			InitializeComponent();
		}

        private void Image_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Close();
        }

        public void showScset(string boardName)
        {
            #region 获取配置
            // bool.Parse accepts only "True" or "False" (case ignored), so a missing or other
            // config value throws here before the window is shown.
            timeSwitchFlag = bool.Parse(Common.ConfigHelper.GetAppSetting("clockShow"));
            isSingleWriteMode = bool.Parse(Common.ConfigHelper.GetAppSetting("isSingleWriteMode"));
            penFrontSwitchFlag = bool.Parse(Common.ConfigHelper.GetAppSetting("penPointEffect"));
            // Only one of each On/Off grid pair is visible, and it follows the flag.
            if (timeSwitchFlag)
            {
                Clock_Switch_Off_Grid.Visibility = Visibility.Collapsed;
                Clock_Switch_On_Grid.Visibility = Visibility.Visible;
            }
            else
            {
                Clock_Switch_Off_Grid.Visibility = Visibility.Visible;
                Clock_Switch_On_Grid.Visibility = Visibility.Collapsed;
            }

            if (isSingleWriteMode)
            {
                this.SinglePerson.IsChecked = true;
                this.ManyPerson.IsChecked = false;
            }
            else
            {
                this.SinglePerson.IsChecked = false;
                this.ManyPerson.IsChecked = true;
            }

            if (penFrontSwitchFlag)
            {
                Pen_Front_Switch_Off_Grid.Visibility = Visibility.Collapsed;
                Pen_Front_Switch_On_Grid.Visibility = Visibility.Visible;
            }
            else
            {
                Pen_Front_Switch_Off_Grid.Visibility = Visibility.Visible;
                Pen_Front_Switch_On_Grid.Visibility = Visibility.Collapsed;
            }

            #endregion //获取配置数据

            // The settings panel gets a fixed size on every show.
            settingGrid.Width = 720;
            settingGrid.Height = 520;
            //定位显示主窗体
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Show();
        }

        private void clock_switch(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Order on each branch: flip the flag, raise showClock, swap the grids, then save the
            // value, so the saved setting matches the shown state.
            if (timeSwitchFlag)
            {
                timeSwitchFlag = false;
                //委托显示或者隐藏时间
                showClock(false);
                Clock_Switch_Off_Grid.Visibility = Visibility.Visible;
                Clock_Switch_On_Grid.Visibility = Visibility.Collapsed;
                Common.ConfigHelper.SaveAppSetting("clockShow", "false");

            }
            else
            {
                timeSwitchFlag = true;
                //委托显示或者隐藏时间
                showClock(true);
                Clock_Switch_Off_Grid.Visibility = Visibility.Collapsed;
                Clock_Switch_On_Grid.Visibility = Visibility.Visible;
                Common.ConfigHelper.SaveAppSetting("clockShow", "true");

            }
           
        }

        private void pen_front_switch(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Sets the static soft-write flag and raises changePenPeak with the same value, then
            // saves it as "penPointEffect".
            if (penFrontSwitchFlag)
            {
                penFrontSwitchFlag = false;

                //更改笔迹效果
                ZalvaLor.GardeFenInkCanvas.SoftWriteModeFlag = false;
                //委托关闭画笔前置效果
                changePenPeak(false);
                Pen_Front_Switch_Off_Grid.Visibility = Visibility.Visible;
                Pen_Front_Switch_On_Grid.Visibility = Visibility.Collapsed;
                Common.ConfigHelper.SaveAppSetting("penPointEffect", "false");

            }
            else
            {
                penFrontSwitchFlag = true;
                //更改笔迹效果
                ZalvaLor.GardeFenInkCanvas.SoftWriteModeFlag = true;
                //委托开启画笔前置效果
                changePenPeak(true);
                Pen_Front_Switch_Off_Grid.Visibility = Visibility.Collapsed;
                Pen_Front_Switch_On_Grid.Visibility = Visibility.Visible;
                Common.ConfigHelper.SaveAppSetting("penPointEffect", "true");

            }
        }

        private void SinglePersonWrite(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The two radio buttons are set by hand so exactly one is checked, matching the static
            // single-write flag and the saved setting.
            this.SinglePerson.IsChecked = true;
            this.ManyPerson.IsChecked = false;
            ZalvaLor.GardeFenInkCanvas.SingleWriteModeFlag = true;
            Common.ConfigHelper.SaveAppSetting("isSingleWriteMode", "true");
           
        }

        private void ManyPersonWrite(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.ManyPerson.IsChecked = true;
            this.SinglePerson.IsChecked = false;
            ZalvaLor.GardeFenInkCanvas.SingleWriteModeFlag = false;
            Common.ConfigHelper.SaveAppSetting("isSingleWriteMode", "false");
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Uses the sender's own Background, so any RadioButton wired to this handler sends its
            // colour.
            RadioButton radiobutton = sender as RadioButton;
            changeBg(radiobutton.Background);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears the shared instance so the next getInstence builds a new window and does not
            // return a closed one.
            if (scset != null)
            {
                scset = null;
            }
        }

        private void CloseWindow()
        {
            // Acts only while the shared instance exists, so a second call does nothing.
            if (scset != null) 
            {
                this.Close();
                scset = null;
            }
        }

        //触摸点击关闭窗口
        private void Grid_TouchUp(object sender, TouchEventArgs e)
        {
            // For each lift, the tunneling PreviewTouchUp runs before this bubbling handler, so
            // isFiveFingerOper is already set. A single tap counts 1, which is not a multiple of
            // 5, so the window closes. After a five-finger touch the flag is set, cleared here,
            // and the window stays open.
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
        /// Counts touch-downs since the last lift; Grid_PreviewTouchUp resets it to 0.
        /// </summary>
        private int figurecount = 0;
        private bool isFiveFingerOper = false;
        private void Grid_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            figurecount++;
        }

        private void Grid_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            // With five fingers down the count is 5, so the first lift sets the flag. The count
            // then resets to 0, and 0 % 5 is also 0, so each later lift of the same gesture also
            // sets it.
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
