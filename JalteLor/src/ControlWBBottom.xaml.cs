/*
 * Code-behind for the whiteboard's bottom toolbar. It turns presses on its icons into window
 * layout changes, pop-up panel toggles, undo and redo, page navigation, saving and mode switches,
 * nearly all of it through the MainWindow singleton and its mainInkCanvas. Most buttons use two
 * steps: MouseDown captures the mouse and sets a per-button flag, and MouseUp releases capture and
 * acts only while that flag is set. Undo and redo read and advance the shared
 * OperationClass.toolDef history, then redraw pages or add and remove them to match the record.
 * Saving reads WB* keys from the application's .exe.config, and the smart-mode toggle rewrites
 * keys in that same file as XML. A one-shot timer started in the constructor attaches a second set
 * of press handlers to the undo, redo and picture images three seconds later.
 */
using OperationClass = ZalvaLor.OperationClass;
using JalteLor.ToastXaml;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Xml;

namespace JalteLor
{
    /// <summary>
    /// ControlWBBottom.xaml 的交互逻辑
    /// </summary>
    public partial class ControlWBBottom : UserControl
    {
        /// <summary>
        /// Assigned by the constructor, so it refers to the most recently constructed toolbar.
        /// GetInstance builds one only while this is still null.
        /// </summary>
        public static ControlWBBottom _instance = null;

        /// <summary>
        /// Time of the last Exit press in milliseconds (DateTime ticks divided by 10,000).
        /// Exit_MouseUp measures the press length against it.
        /// </summary>
        long downCloseTime = 0;
        private bool isCloseDown = false;

        /// <summary>
        /// Press flags for the layout buttons. Each is set on MouseDown and cleared by the matching
        /// MouseUp, which acts only while it is set.
        /// </summary>
        private bool IsWindowDown = false;
        private bool IsMaxDown = false;
        private bool IsHalfDown = false;
        /// <summary>
        /// Set only when More is pressed while its panel is hidden. More_MouseUp then shows the
        /// panel.
        /// </summary>
        private bool isMoreDown = false;
        /// <summary>
        /// Save folder read from the config by SaveBtnDown. getHmfFileName scans this folder, so it
        /// must be assigned before that call.
        /// </summary>
        private string SavePath = "";

        private bool isImgEraserDown = false;
        private bool isFigureDown = false;

        private bool IsSmartDown = false;

        private bool isImgTeachDown = false;

        /// <summary>
        /// Set by either undo down handler and cleared on the release path. The undo and redo
        /// release handlers return early while their flag is false.
        /// </summary>
        bool previouseDownFlag = false;
        bool nextDownFlag = false;
        /// <summary>
        /// Set by insertImg_MouseDown when the picture panel was hidden. Only this flag lets
        /// insertImg_MouseUp open the panel.
        /// </summary>
        private bool isImgDown = false;
        /// <summary>
        /// Set by pictureMouseDown and consumed by pictureMouseUp, which then forwards to
        /// insertImg_MouseUp.
        /// </summary>
        private bool isPicImgDown = false;
        private bool isPenImgDown = false;

        public ControlWBBottom()
        {
            // The toolbar MainWindow.xaml hosts is the shared instance.
            _instance = this;
            InitializeComponent();
            // After this subscription, whenever the canvas raises enableUndo,
            // currentInkCanvas_enableUndo re-enables undo and greys out redo.
            MainWindow.GetInstance().mainInkCanvas.enableUndo += new ZalvaLor.GardeFenInkCanvas.EnableUndoEvent(currentInkCanvas_enableUndo);
            DispatcherTimer timer = new DispatcherTimer();
            // A 3000 ms delay that fires once: the first Tick disables the timer before doing its
            // work.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 3000);
            timer.Tick += (ss, e1) =>
            {
                timer.IsEnabled = false;
                // Each handler is removed before it is added. If it was already attached, it still
                // ends up attached once, so one press does not run it twice.
                this.prveiousImg.MouseDown -= prveiousMouseDown;
                this.prveiousImg.MouseDown += prveiousMouseDown;
                this.prveiousImg.MouseUp -= prveiousMouseUp;
                this.prveiousImg.MouseUp += prveiousMouseUp;
                this.nextImg.MouseDown -= nextMouseDown;
                this.nextImg.MouseDown += nextMouseDown;
                this.nextImg.MouseUp -= nextMouseUp;
                this.nextImg.MouseUp += nextMouseUp;

                // The second pair of undo and redo images shares the same handlers, and so the
                // same previouseDownFlag and nextDownFlag.
                this.prveiousImg2.MouseDown -= prveiousMouseDown;
                this.prveiousImg2.MouseDown += prveiousMouseDown;
                this.prveiousImg2.MouseUp -= prveiousMouseUp;
                this.prveiousImg2.MouseUp += prveiousMouseUp;
                this.nextImg2.MouseDown -= nextMouseDown;
                this.nextImg2.MouseDown += nextMouseDown;
                this.nextImg2.MouseUp -= nextMouseUp;
                this.nextImg2.MouseUp += nextMouseUp;

                // The picture icon gets the same kind of timer-attached press handlers as undo and
                // redo.
                this.pictureImg.MouseDown -= pictureMouseDown;
                this.pictureImg.MouseDown += pictureMouseDown;
                this.pictureImg.MouseUp -= pictureMouseUp;
                this.pictureImg.MouseUp += pictureMouseUp;
            };
            timer.IsEnabled = true;
        }

        /// <summary>
        /// Returns the existing toolbar, or constructs one when none exists yet. Construction
        /// dereferences MainWindow.GetInstance().mainInkCanvas, so the main window must already be
        /// built.
        /// </summary>
        public static ControlWBBottom GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ControlWBBottom();
            }
            return _instance;
        }

        private void Exit_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Closes any open secondary menus and stamps the press time. The exit prompt itself
            // waits for the release.
            MainWindow.GetInstance().CloseAllSecondMenu();


            downCloseTime = DateTime.Now.Ticks / 10000;
            isCloseDown = true;


        }

        private void Exit_MouseUp(object sender, MouseButtonEventArgs e)
        {

            if (isCloseDown)
            {
                long currentTime = DateTime.Now.Ticks / 10000;

                // Only a press shorter than 500 ms opens the prompt. A press at 10,000 ms released
                // at 10,300 ms gives 300 and proceeds; a release at 10,600 ms gives 600 and only
                // clears the flag.
                if ((currentTime - downCloseTime) < 500)
                {
                    // Three outcomes are wired below: sure saves and then closes the board, nosave
                    // closes it without saving, and cancle only dismisses the dialog.
                    OpenHmfDialog openDialog = OpenHmfDialog.GetInstance("将要退出，是否保存白板？");

                    openDialog.sure += () =>
                    {

                        // Every process named GardeFenHSCamera is killed before the board closes.
                        CloseCamera();


                        openDialog.CloseDialog();
                        // Save_MouseDown ignores its arguments, so nulls are accepted here. It
                        // opens the shared SaveDialog.
                        Save_MouseDown(null, null);


                        // CloseWhiteBoard runs on a 2-second one-shot timer started after the save
                        // call returns, not directly.
                        DispatcherTimer timer = new DispatcherTimer();
                        timer.Interval = new TimeSpan(0, 0, 0, 2);

                        timer.Tick += (s, e1) =>
                        {
                            timer.Stop();
                            MainWindow.GetInstance().CloseWhiteBoard();
                        };
                        timer.Start();
                    };
                    openDialog.cancle += () =>
                    {

                        openDialog.CloseDialog();
                    };

                    openDialog.nosave += () =>
                    {
                        CloseCamera();


                        openDialog.CloseDialog();
                        MainWindow.GetInstance().CloseWhiteBoard();
                    };
                    openDialog.Show();
                }
                // Cleared whether or not the prompt opened, so the next release needs a fresh
                // press.
                isCloseDown = false;
            }

        }

        private void CloseCamera()
        {
            // Kills each process with this name. When none is running, the array is empty and
            // nothing happens.
            Process[] ps = Process.GetProcessesByName("GardeFenHSCamera");
            if (ps.Length != 0)
            {
                foreach (Process p in ps)
                    p.Kill();
            }
        }

      

      

        /// <summary>
        /// Capturing the mouse makes the release arrive at this element even if the pointer leaves
        /// the icon first.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).CaptureMouse();
            IsWindowDown = true;
            e.Handled = true;
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).ReleaseMouseCapture();
            if (IsWindowDown)
            {
                e.Handled = true;
                IsWindowDown = false;
                // Tool pop-ups are hidden before the layout changes.
                CloseWB_Tool_Menu();
                MainWindow.GetInstance().WindowState = WindowState.Normal;
                // Half-screen layout fills the right half of the work area. For a 1920-wide work
                // area at X = 0, Width becomes 960, Left 960, and Height the full work-area
                // height.
                System.Windows.Rect workingArea = SystemParameters.WorkArea;
                MainWindow.GetInstance().Width = workingArea.Width / 2;
                MainWindow.GetInstance().Height = workingArea.Height;
                MainWindow.GetInstance().Left = workingArea.X + workingArea.Width / 2;
                MainWindow.GetInstance().Top = 0;
                MainWindow.GetInstance().mainGrid.Width = workingArea.Width / 2;
                MainWindow.GetInstance().mainGrid.Height = workingArea.Height;

                FullScreenGrid.Visibility = Visibility.Collapsed;
                HalfScreenGrid.Visibility = Visibility.Visible;

                // Ink is scaled by 0.5 about (960, 540) and then shifted left by a quarter of the
                // work-area width (−480 for 1920). A point at x = 100 goes to 960 + 0.5·(100 −
                // 960) − 480 = 50.
                MainWindow.GetInstance().mainInkCanvas.ScaleInkCanvas(0.5, new System.Windows.Point(960, 540));
                MainWindow.GetInstance().mainInkCanvas.MoveInkCanvas(-workingArea.Width / 4, 0);

                // Pen and eraser panels move to 290 and 435 for the half-width toolbar, against
                // 450 and 580 in full screen.
                Brush_Pen.SetValue(Canvas.LeftProperty, 290.00);

                eraserGrid.SetValue(Canvas.LeftProperty, 435.00);

            }
        }

        private void Max_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).CaptureMouse();
            IsMaxDown = true;
            e.Handled = true;
        }
        private void Max_MouseUp(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).ReleaseMouseCapture();
            if (IsMaxDown)
            {
                e.Handled = true;
                IsMaxDown = false;
                CloseWB_Tool_Menu();
                // Full screen uses fixed 1920 × 1080 sizes rather than the work area, and swaps
                // FullScreenGrid back in.
                MainWindow.GetInstance().WindowState = WindowState.Maximized;
                System.Windows.Rect workingArea = SystemParameters.WorkArea;
                MainWindow.GetInstance().Width = 1920;
                MainWindow.GetInstance().Height = 1080;
                MainWindow.GetInstance().mainGrid.Width = 1920;
                MainWindow.GetInstance().mainGrid.Height = 1080;
                FullScreenGrid.Visibility = Visibility.Visible;
                HalfScreenGrid.Visibility = Visibility.Collapsed;
                // Scaling by 2 about (480, 540) and then moving right by a quarter width reverses
                // the half-screen step on a 1920-wide work area. The point at x = 50 becomes 480 +
                // 2·(50 − 480) + 480 = 100 again.
                MainWindow.GetInstance().mainInkCanvas.ScaleInkCanvas(2, new System.Windows.Point(480, 540));
                MainWindow.GetInstance().mainInkCanvas.MoveInkCanvas(workingArea.Width/4, 0);

                Brush_Pen.SetValue(Canvas.LeftProperty, 450.00);
                eraserGrid.SetValue(Canvas.LeftProperty, 580.00);


            }
        }

        private void Change_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).CaptureMouse();
            IsHalfDown = true;

            e.Handled = true;
        }
        private void Change_MouseUp(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).ReleaseMouseCapture();
            if (IsHalfDown)
            {
                e.Handled = true;
                IsHalfDown = false;
                // Flips the half-size window between the left edge and the right half. Any Left
                // other than exactly 0 counts as the right side, so the next press moves it to 0.
                if (MainWindow.GetInstance().Left == 0)
                {
                    System.Windows.Rect workingArea = SystemParameters.WorkArea;
                    MainWindow.GetInstance().Left = workingArea.X + workingArea.Width / 2;
                }
                else
                {
                    MainWindow.GetInstance().Left = 0;
                }
            }
        }
        private void More_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).CaptureMouse();
            // A press while the panel is open closes it and leaves isMoreDown false, so the
            // release does not reopen it. A press while it is closed defers the opening to
            // More_MouseUp.
            if (moreGrid.Visibility == Visibility.Visible)
            {
                moreGrid.Visibility = Visibility.Collapsed;
            }
            else
            {

                isMoreDown = true;
            }
            MainWindow.GetInstance().CloseAllSecondMenu();
            // Any canvas selection is released and the page preview list is hidden along with the
            // other menus.
            MainWindow.GetInstance().mainInkCanvas.releaseSelect(double.NaN, double.NaN, true);
            MainWindow.GetInstance().PreviewList_View.Visibility = Visibility.Collapsed;
            e.Handled = true;
        }




        private void More_MouseUp(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).ReleaseMouseCapture();
            if (isMoreDown)
            {
                moreGrid.Visibility = Visibility.Visible;
                isMoreDown = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// This handler only closes menus, releases any selection and shows the shared SaveDialog,
        /// which lets Exit_MouseUp call it with nulls.
        /// </summary>
        public void Save_MouseDown(object sender, MouseButtonEventArgs e)
        {

            MainWindow.GetInstance().CloseAllSecondMenu();
            MainWindow.GetInstance().mainInkCanvas.releaseSelect(double.NaN, double.NaN, true);
            SaveDialog saveDialog = SaveDialog.GetInstance();
            saveDialog.ShowDialog();
        }

        /// <summary>
        /// Saves the board in each format listed in WBSaveType. The config is opened by explicit
        /// path next to the executable. A missing key gives a null setting, and reading .Value then
        /// throws before the try below.
        /// </summary>
        private void SaveBtnDown()
        {
            ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
            configFile.ExeConfigFilename = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
            AppSettingsSection appSetting = config.AppSettings;
            string SaveType = appSetting.Settings["WBSaveType"].Value;
            SavePath = appSetting.Settings["WBSavePath"].Value;
            string SaveName = appSetting.Settings["WBSaveName"].Value;
            // The root folder is created when absent, which also lets getHmfFileName list it
            // later.
            if (!System.IO.Directory.Exists(SavePath))
            {
                 System.IO.Directory.CreateDirectory(SavePath);
            }
            
            // The current page is written out as a picture and as .hmf data first. inkNames is
            // indexed with currentGridNum − 1 because page numbers start at 1.
            MainWindow.GetInstance().SaveCurrInkAsPic(MainWindow.GetInstance().inkNames[MainWindow.GetInstance().currentGridNum - 1],null);
            MainWindow.GetInstance().SaveCurrInkAsHmf();
            string filePath = string.Empty;
            // The target always has the shape <SavePath>\<SaveName>\<SaveName>.hmf. If the open
            // board's path equals it, that path is reused. The second branch makes the same
            // comparison but takes the last saved path.
            if (MainWindow.GetInstance().isWhiteBoardOpend &&
                            MainWindow.GetInstance().whiteBoardOpenFilePath == SavePath + System.IO.Path.DirectorySeparatorChar
                            + SaveName + System.IO.Path.DirectorySeparatorChar + SaveName + ".hmf")
            {
                filePath = MainWindow.GetInstance().whiteBoardOpenFilePath;
            }
            else if (MainWindow.GetInstance().isWhiteBoardSaved &&
                            MainWindow.GetInstance().whiteBoardOpenFilePath == SavePath + System.IO.Path.DirectorySeparatorChar
                            + SaveName + System.IO.Path.DirectorySeparatorChar + SaveName + ".hmf")
            {
                filePath = MainWindow.GetInstance().whiteBoardSaveFilePath;
            }
            else
            {

                // An empty WBSaveName is replaced by a generated dated name that is unique within
                // SavePath. A configured name is used as is, even when its folder already exists.
                if (SaveName == "") {

                    SaveName = getHmfFileName();
                }
                
                if (!System.IO.Directory.Exists(SavePath + System.IO.Path.DirectorySeparatorChar + SaveName))
                {
                    System.IO.Directory.CreateDirectory(SavePath + System.IO.Path.DirectorySeparatorChar + SaveName);
                }

                // With SaveName m, the folder <SavePath>\m is created if missing, and the file is
                // <SavePath>\m\m.hmf.
                filePath = SavePath + System.IO.Path.DirectorySeparatorChar + SaveName + System.IO.Path.DirectorySeparatorChar
                     + SaveName + ".hmf";
            }
           
            try
            {
                Common.GlobalConst.SAGER_REC_LOG("Save Path: " + filePath, Common.GlobalConst.DebugLevelType.DEUBG);
                // The other outputs come from filePath by text replacement: …\m\m.pdf, and for
                // pictures the folder …\m\m without the extension.
                string pdfPath = filePath.Replace(".hmf",".pdf");
                string metaPath = filePath.Replace(".hmf", ".txt");
                // PDF pages are built from the page pictures cached in Cache\SaveInkPic under
                // MidevelPath.
                string pdfOrigPath = Common.GlobalConst.MidevelPath + "\\Cache\\SaveInkPic\\";
                string picDir= filePath.Replace(".hmf", "");
                // WBSaveType is an &-separated list; for example ywj&pdf saves the board file and
                // a PDF. Empty entries are dropped, and entries other than ywj, pdf and picture
                // are ignored.
                string[] TypeList = SaveType.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string type in TypeList)
                {
                    if (type == "ywj")
                    {
                        MainWindow.GetInstance().SaveWhiteBoard(filePath);
                    }
                    else if (type == "pdf")
                    {
                        MainWindow.GetInstance().SaveToPdf(pdfOrigPath, pdfPath);
                    }
                    else if (type == "picture")
                    {
                        MainWindow.GetInstance().SavePDF(picDir);
                    }
                }
                // These flags are set only if each requested save returned without throwing. A
                // failure jumps to the catch and leaves the previous saved state.
                MainWindow.GetInstance().isWhiteBoardSaved = true;
                MainWindow.GetInstance().whiteBoardSaveFilePath = filePath;

                // The success log and renamePath are set on a 2 ms one-shot timer, after the
                // current dispatcher work finishes.
                DispatcherTimer toastTimer2 = new DispatcherTimer();
                toastTimer2.Interval = TimeSpan.FromMilliseconds(2);
                toastTimer2.Tick += (o2, e2) =>
                {

                    toastTimer2.Stop();
                    ZalvaLor.LogHelper.Info("已成功保存到" + filePath);
                    MainWindow.GetInstance().renamePath = filePath;

                };
                toastTimer2.Start();
            }
            catch (Exception e1)
            {
                // Errors are logged and not rethrown, so callers get no failure signal.
                Common.GlobalConst.SAGER_REC_LOG("Save_MouseDown Error: " + e1.ToString(), Common.GlobalConst.DebugLevelType.DEUBG);
            }


        }


        /// <summary>
        /// Builds a name from a fixed prefix plus today's date as yyMMdd. When folders in SavePath
        /// already contain that name, it appends a three-digit suffix one above the highest suffix
        /// found.
        /// </summary>
        private string getHmfFileName() {
            DateTime dt = DateTime.Now;
            string today = "";
            today += dt.ToString("yy");
            today += dt.ToString("MM");
            today += dt.ToString("dd");
            string fileName = "白板纪要_" + today;

            string dir = SavePath;
            int num = 0;
            bool sameName = false;
            if (System.IO.Directory.Exists(dir))
            {
                System.IO.DirectoryInfo root = new System.IO.DirectoryInfo(dir);
                foreach (System.IO.DirectoryInfo d in root.GetDirectories())
                {
                    if (d.Name.Contains(fileName))
                    {
                        sameName = true;
                        string numStr="";
                        // The bare name (5 prefix characters plus 6 date digits) is 11 characters
                        // long and counts as suffix 000. Otherwise three digits are read from
                        // index 12, just past the underscore at index 11; a folder ending in _007
                        // yields 7.
                        if(d.Name.Count() == 11)
                        {
                            numStr = "000";
                        }
                        else
                        {
                           numStr = d.Name.Substring(12, 3);
                        }
                        
                        int tempNum = 0;
                        // Suffixes that do not parse are skipped, and num keeps the highest value
                        // parsed.
                        if (int.TryParse(numStr, out tempNum))
                        {
                            num = num >= tempNum ? num : tempNum;
                        }

                    }

                }
                // With a match, the name gets the highest suffix + 1: only the bare name exists →
                // _001; highest _007 → _008; highest _012 → _013. With no match, or no SavePath
                // folder, the bare name is returned.
                if (sameName)
                {
                    num++;
                    if (num > 0)
                    {
                        if (num < 10)
                        {
                            fileName += "_00" + num;
                        }
                        else
                        {
                            fileName += "_0" + num;
                        }
                    }
                }
            }
            return fileName;
        }
        private void Save_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }


        private void SelectImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            

            // ManualUpWhileChangeMode is called on the canvas before the mode changes, as in the
            // pen, undo and redo paths.
            MainWindow.GetInstance().mainInkCanvas.ManualUpWhileChangeMode();

            // The eraser's timer is stopped before eraserGrid is switched to select, and then the
            // selection background is shown with margin (20, 0, 5, 0).
            eraserGrid.stopSelectEraserTimer();
            eraserGrid.selectImgDown();

            Thickness th = new Thickness();
            th.Left = 20.0;
            th.Top = 0;
            th.Right = 5;
            th.Bottom = 0;
            this.SelectGrid.Margin = th;
            selectImgBg.Visibility = Visibility.Visible;




            e.Handled = true;
            return;
        }

        /// <summary>
        /// Applies the same SelectGrid margin as SelectImg_MouseDown, without showing the selection
        /// background. Pen_MouseDown uses (25, 0, 10, 0) instead.
        /// </summary>
        public void ChangeThickness()
        {
            Thickness th = new Thickness();
            th.Left = 20.0;
            th.Top = 0;
            th.Right = 5;
            th.Bottom = 0;
            this.SelectGrid.Margin = th;
        }



        private void ImgEraser_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).CaptureMouse();
            // Same toggle as More: a press on an open eraser panel closes it, and a press on a
            // closed one sets isImgEraserDown so ImgEraser_MouseUp opens it.
            if (eraserGrid.Visibility == Visibility.Visible)
            {
                eraserGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                isImgEraserDown = true;
            }
            MainWindow.GetInstance().CloseAllSecondMenu();
            MainWindow.GetInstance().mainInkCanvas.releaseSelect(double.NaN, double.NaN, true);
            e.Handled = true;
        }

        private void ImgEraser_MouseUp(object sender, MouseButtonEventArgs e)
        {

            (e.Source as UIElement).ReleaseMouseCapture();
            if (isImgEraserDown)
            {
                eraserGrid.Visibility = Visibility.Visible;
                isImgEraserDown = false;
                e.Handled = true;
            }
        }

        private void Figure_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).CaptureMouse();
            // Same open-on-release, close-on-press toggle, here for figureGrid.
            if (figureGrid.Visibility == Visibility.Visible)
            {
                figureGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                isFigureDown = true;
            }
            MainWindow.GetInstance().CloseAllSecondMenu();
            MainWindow.GetInstance().mainInkCanvas.releaseSelect(double.NaN, double.NaN, true);
            e.Handled = true;
        }

        private void Figure_MouseUp(object sender, MouseButtonEventArgs e)
        {

            (e.Source as UIElement).ReleaseMouseCapture();
            if (isFigureDown)
            {
                figureGrid.Visibility = Visibility.Visible;
                isFigureDown = false;
                e.Handled = true;
            }
        }

        private void Smart_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).CaptureMouse();
            // Unlike the panel buttons, this press does not mark the event handled.
            IsSmartDown = true;
        }
        private void Smart_MouseUp(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).ReleaseMouseCapture();
            if (IsSmartDown)
            {
                IsSmartDown = false;
                e.Handled = true;

                // Smart recognition and single-writer mode switch together: turning smart mode on
                // forces single-writer on, and turning it off restores multi-writer. Both are
                // written to the config file, and the icon changes to match.
                if (MainWindow.GetInstance().graphicModeFlag)  //已开启状态
                {
                    SmartOnOff(false);  //关闭智能模式
                    SetSinglePersonWrite(false);
                    SmartImg.Source = new BitmapImage(new Uri("img/1080P/icon_figure_close.png", UriKind.Relative));//修改图标

                    Toast.getInstence().showMessage("关闭智能图形识别模式，仅支持多人书写",MainWindow.GetInstance());

                }
                else   //未开启状态
                {
                    SmartOnOff(true); //开启智能模式

                    SetSinglePersonWrite(true); //开启单人书写模式
                    SmartImg.Source = new BitmapImage(new Uri("img/1080P/icon_figure_open.png", UriKind.Relative));//修改图标

                    Toast.getInstence().showMessage("开启智能图形识别模式，仅支持单人书写", MainWindow.GetInstance());
                }
            }
        }

        /// <summary>
        /// Sets the value attribute of each &lt;add&gt; element whose key is graphicMode to True or
        /// False (bool.ToString), then updates three in-memory flags and saves the file. An
        /// &lt;add&gt; element without a key attribute yields a null attribute here and throws.
        /// </summary>
        private void SmartOnOff(bool graphic)
        {
            XmlDocument xDoc = new XmlDocument();
            string strPath = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
            xDoc.Load(strPath);
            XmlNodeList nodelist = xDoc.GetElementsByTagName("add");
            for (int i = 0; i < nodelist.Count; i++)
            {
                XmlAttribute vAttr = (nodelist[i] as XmlElement).Attributes["key"];

                if (vAttr.Value.Equals("graphicMode"))
                {
                    vAttr = (nodelist[i] as XmlElement).Attributes["value"];

                    vAttr.Value = graphic.ToString();
                }
                else
                {
                }
            }
            // Smart_MouseUp reads graphicModeFlag to choose the next direction. The canvas gets
            // the same value for both graphicMode and gridMode.
            MainWindow.GetInstance().graphicModeFlag = graphic;

            MainWindow.GetInstance().mainInkCanvas.graphicMode = graphic;

            MainWindow.GetInstance().mainInkCanvas.gridMode = graphic;
            
            xDoc.Save(strPath);

        }

        /// <summary>
        /// Same XML rewrite for isSingleWriteMode. MainWindow.isSingleWriteMode changes only if
        /// that key is found, while the static canvas flag is set regardless.
        /// </summary>
        private void SetSinglePersonWrite(bool isSingleWrite)
        {
            XmlDocument xDoc = new XmlDocument();
            string strPath = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
            xDoc.Load(strPath);
            XmlNodeList nodelist = xDoc.GetElementsByTagName("add");
            for (int i = 0; i < nodelist.Count; i++)
            {
                XmlAttribute vAttr = (nodelist[i] as XmlElement).Attributes["key"];

                if (vAttr.Value.Equals("isSingleWriteMode"))
                {
                    vAttr = (nodelist[i] as XmlElement).Attributes["value"];
                    vAttr.Value = isSingleWrite.ToString();
                    MainWindow.GetInstance().isSingleWriteMode = isSingleWrite;
                }
                else
                {

                }
            }
            xDoc.Save(strPath);
            ZalvaLor.GardeFenInkCanvas.SingleWriteModeFlag = isSingleWrite;
            // ChangePen runs after the static flag is set, so it sees the new mode.
            MainWindow.GetInstance().ChangePen();
        }

        private void ImgTeach_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).CaptureMouse();
            // Same toggle pattern for grid_teachTool, opened by ImgTeach_MouseUp.
            if (grid_teachTool.Visibility == Visibility.Visible)
            {
                grid_teachTool.Visibility = Visibility.Collapsed;
            }
            else
            {
                isImgTeachDown = true;
            }
            MainWindow.GetInstance().CloseAllSecondMenu();
            MainWindow.GetInstance().mainInkCanvas.releaseSelect(double.NaN, double.NaN, true);
            e.Handled = true;
        }

        private void ImgTeach_MouseUp(object sender, MouseButtonEventArgs e)
        {

            (e.Source as UIElement).ReleaseMouseCapture();
            if (isImgTeachDown)
            {
                grid_teachTool.Visibility = Visibility.Visible;
                isImgTeachDown = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handler for the canvas enableUndo event: undo becomes available and redo is disabled,
        /// shown as opacity 1 and 0.3. Each change is guarded, so a control already in the right
        /// state is left alone.
        /// </summary>
        public void currentInkCanvas_enableUndo()
        {
            if (!prveiousImg.IsEnabled)
            {
                prveiousImg.Opacity = 1;
                prveiousImg.IsEnabled = true;
            }
            if (nextImg.IsEnabled)
            {
                nextImg.Opacity = 0.3;
                nextImg.IsEnabled = false;
            }
        }

        /// <summary>
        /// Press handler attached by the constructor's timer. It shows the pressed undo icon and
        /// starts its own 500 ms one-shot timer to restore the normal icon, so the icon resets even
        /// if no release reaches this image.
        /// </summary>
        private void prveiousMouseDown(object sender, MouseButtonEventArgs e)
        {
            prveiousImg.Source = new BitmapImage(new Uri("img/bottom/icon_bottom_undo_pressed.png", UriKind.Relative));
            previouseDownFlag = true;
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += prveiousTimer_Tick;
            timer.Start();
        }

        private void prveiousTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            timer.Stop();
            prveiousImg.Source = new BitmapImage(new Uri("img/bottom/icon_bottom_undo.png", UriKind.Relative));
        }

        private void prveiousMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Forwards while previouseDownFlag is still set, because prevousImg_MouseUp returns at
            // once when it is false. The flag is cleared only after the call.
            if (previouseDownFlag)
            {
                prevousImg_MouseUp(sender, e);
                previouseDownFlag = false;
            }
        }

        /// <summary>
        /// The other undo press path: it captures the mouse and closes menus before setting the
        /// same flag, which both release handlers consume.
        /// </summary>
        private void prveiousImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).CaptureMouse();
            MainWindow.GetInstance().CloseAllSecondMenu();
            prveiousImg.Source = new BitmapImage(new Uri("img/bottom/icon_bottom_undo_pressed.png", UriKind.Relative));
            previouseDownFlag = true;
            e.Handled = true;
        }

        /// <summary>
        /// Performs one undo step when the history allows it. The UndoStrokeCollection record
        /// decides the step: a null pathGrid clears the current page's strokes, ADD removes that
        /// page, DELETE re-inserts it at its saved gridNum, and any other type clears the page and
        /// redraws it from history.
        /// </summary>
        private void prevousImg_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!previouseDownFlag)
                return;
            MainWindow.GetInstance().mainInkCanvas.ManualUpWhileChangeMode();
            previouseDownFlag = false;
            (e.Source as UIElement).ReleaseMouseCapture();
            prveiousImg.Source = new BitmapImage(new Uri("img/bottom/icon_bottom_undo.png", UriKind.Relative));
            e.Handled = true;

            if (OperationClass.toolDef.CanUndo())
            {

                MainWindow.GetInstance().mainInkCanvas.releaseSelect(double.NaN, double.NaN, true);
                // Once something is undone, redo becomes possible, so the redo icon is enabled.
                if (!nextImg.IsEnabled)
                {
                    nextImg.Opacity = 1;
                    nextImg.IsEnabled = true;
                }
                if (OperationClass.toolDef.UndoStrokeCollection.pathGrid == null)
                {
                    MainWindow.GetInstance().mainInkCanvas.currPathGrid.strokes.Clear();
                }
                else
                {
                    if (OperationClass.toolDef.UndoStrokeCollection.type == "ADD")
                    {
                        MainWindow.GetInstance().undoRedoPageRemove(OperationClass.toolDef.UndoStrokeCollection.pathGrid);
                        OperationClass.toolDef.Undo();

                    }
                    else if (OperationClass.toolDef.UndoStrokeCollection.type == "DELETE")
                    {
                        MainWindow.GetInstance().undoRedoPageAdd(OperationClass.toolDef.UndoStrokeCollection.pathGrid, "undo", OperationClass.toolDef.UndoStrokeCollection.gridNum);
                        OperationClass.toolDef.Undo();
                    }
                    else
                    {
                        // Every content list of the page is emptied or replaced before redrawing,
                        // so drawPage starts from an empty page.
                        ZalvaLor.PathGrid pg = OperationClass.toolDef.UndoStrokeCollection.pathGrid;
                        pg.strokes.Clear();

                        pg.paths.Clear();
                        pg.wenLiList.Clear();
                        pg.figureList.Clear();
                        pg.Children.Clear();
                        pg.imgList = new List<ZalvaLor.ImgClass>();
                        pg.excel_grids = new List<ZalvaLor.ExcelGrid>();
                        pg.wenLiList = new List<List<ZalvaLor.WenLiImage>>();
                        pg.figureList = new List<RecFigureLib.ControlFigure>();

                        // When the record belongs to another page, that page is shown and drawn
                        // from the record. toolDef.Undo is not called in this branch, so the
                        // history position stays where it was.
                        if (pg != MainWindow.GetInstance().mainInkCanvas.currPathGrid)
                        {
                            MainWindow.GetInstance().changePage(pg);
                            MainWindow.GetInstance().drawPage(OperationClass.toolDef.UndoStrokeCollection);

                        }
                        else
                        {
                            // For the current page, the step is undone first and the page is drawn
                            // from the record now returned. If that record is for another page,
                            // getLastPage supplies this page's latest state; when it returns null,
                            // the cleared page stays empty.
                            OperationClass.toolDef.Undo();
                            if (OperationClass.toolDef.UndoStrokeCollection.pathGrid == MainWindow.GetInstance().mainInkCanvas.currPathGrid)
                            {
                                MainWindow.GetInstance().drawPage(OperationClass.toolDef.UndoStrokeCollection);
                            }
                            else if (OperationClass.toolDef.getLastPage(MainWindow.GetInstance().mainInkCanvas.currPathGrid) != null)
                            {
                                MainWindow.GetInstance().drawPage(OperationClass.toolDef.getLastPage(MainWindow.GetInstance().mainInkCanvas.currPathGrid));
                            }
                        }

                    }
                }
                // Undo is disabled once the history has nothing left to undo.
                if (!OperationClass.toolDef.CanUndo())
                {
                    prveiousImg.IsEnabled = false;
                    prveiousImg.Opacity = 0.3;
                }
            }
        }

        private void nextMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Timer-attached redo press: the pressed icon shows for 500 ms, and nextDownFlag is
            // set for nextMouseUp.
            nextImg.Source = new BitmapImage(new Uri("img/bottom/icon_bottom_redo_pressed.png", UriKind.Relative));
            nextDownFlag = true;
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += nextTimer_Tick;
            timer.Start();
        }

        private void nextTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            timer.Stop();
            nextImg.Source = new BitmapImage(new Uri("img/bottom/icon_bottom_redo.png", UriKind.Relative));
        }

        private void nextMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The flag is still set during the call because nextImg_MouseUp returns at once
            // without it.
            if (nextDownFlag)
            {
                nextImg_MouseUp(sender, e);
                nextDownFlag = false;
            }
        }

        private void nextImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).CaptureMouse();
            MainWindow.GetInstance().CloseAllSecondMenu();
            nextImg.Source = new BitmapImage(new Uri("img/bottom/icon_bottom_redo_pressed.png", UriKind.Relative));
            nextDownFlag = true;
            e.Handled = true;
        }

        /// <summary>
        /// Mirror of undo using GetRedoLast: a null pathGrid clears the current page's strokes and
        /// children, ADD re-inserts the page tagged redo, DELETE removes it, and any other type
        /// clears strokes, children, images, excel grids and figures before redrawing from the
        /// record.
        /// </summary>
        private void nextImg_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!nextDownFlag)
                return;
            MainWindow.GetInstance().mainInkCanvas.ManualUpWhileChangeMode();
            nextDownFlag = false;
            (e.Source as UIElement).ReleaseMouseCapture();
            nextImg.Source = new BitmapImage(new Uri("img/bottom/icon_bottom_redo.png", UriKind.Relative));
            e.Handled = true;
            if (OperationClass.toolDef.CanRedo())
            {
                MainWindow.GetInstance().mainInkCanvas.releaseSelect(double.NaN, double.NaN, true);
                if (!prveiousImg.IsEnabled)
                {
                    prveiousImg.Opacity = 1;
                    prveiousImg.IsEnabled = true;
                }

                if (OperationClass.toolDef.GetRedoLast.pathGrid == null)
                {
                    MainWindow.GetInstance().mainInkCanvas.currPathGrid.strokes.Clear();
                    MainWindow.GetInstance().mainInkCanvas.currPathGrid.Children.Clear();
                }
                else
                {
                    if (OperationClass.toolDef.GetRedoLast.type == "ADD")
                    {
                        MainWindow.GetInstance().undoRedoPageAdd(OperationClass.toolDef.GetRedoLast.pathGrid, "redo", OperationClass.toolDef.GetRedoLast.gridNum);
                        OperationClass.toolDef.Redo();
                    }
                    else if (OperationClass.toolDef.GetRedoLast.type == "DELETE")
                    {
                        MainWindow.GetInstance().undoRedoPageRemove(OperationClass.toolDef.GetRedoLast.pathGrid);
                        OperationClass.toolDef.Redo();
                    }
                    else
                    {
                        ZalvaLor.PathGrid pg = OperationClass.toolDef.GetRedoLast.pathGrid;
                        pg.strokes.Clear();
                        pg.Children.Clear();


                        pg.imgList = new List<ZalvaLor.ImgClass>();
                        pg.excel_grids = new List<ZalvaLor.ExcelGrid>();
                        pg.figureList = new List<RecFigureLib.ControlFigure>();
                        // In both branches here, the page is drawn from the record before
                        // toolDef.Redo advances the history.
                        if (pg != MainWindow.GetInstance().mainInkCanvas.currPathGrid)
                        {
                            MainWindow.GetInstance().changePage(pg);
                            MainWindow.GetInstance().drawPage(OperationClass.toolDef.GetRedoLast);
                            OperationClass.toolDef.Redo();
                        }
                        else
                        {
                            if (OperationClass.toolDef.GetRedoLast.pathGrid == MainWindow.GetInstance().mainInkCanvas.currPathGrid)
                            {
                                MainWindow.GetInstance().drawPage(OperationClass.toolDef.GetRedoLast);
                            }
                            OperationClass.toolDef.Redo();
                        }
                    }
                }

                // Redo is disabled once nothing is left to redo.
                if (!OperationClass.toolDef.CanRedo())
                {
                    nextImg.Opacity = 0.3;
                    nextImg.IsEnabled = false;
                }
            }
        }

        private void insertImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).CaptureMouse();
            // Same toggle pattern for pictureGrid. It sets isImgDown, which insertImg_MouseUp
            // requires.
            if (pictureGrid.Visibility == Visibility.Visible)
            {
                pictureGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                isImgDown = true;
            }
            MainWindow.GetInstance().CloseAllSecondMenu();
            MainWindow.GetInstance().mainInkCanvas.releaseSelect(double.NaN, double.NaN, true);
            e.Handled = true;
        }
        private void insertImg_MouseUp(object sender, MouseButtonEventArgs e)
        {

            (e.Source as UIElement).ReleaseMouseCapture();
            if (isImgDown)
            {
                pictureGrid.Visibility = Visibility.Visible;
                e.Handled = true;
                isImgDown = false;
            }
        }

        /// <summary>
        /// Timer-attached press for the picture icon. It shows the pressed icon for 500 ms and sets
        /// only isPicImgDown.
        /// </summary>
        private void pictureMouseDown(object sender, MouseButtonEventArgs e)
        {
            pictureImg.Source = new BitmapImage(new Uri("img/1080P/ic_picture_pressed.png", UriKind.Relative));
            isPicImgDown = true;
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += pictureTimer_Tick;
            timer.Start();
        }

        private void pictureTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            timer.Stop();
            pictureImg.Source = new BitmapImage(new Uri("img/1080P/ic_picture.png", UriKind.Relative));
        }

        private void pictureMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isPicImgDown)
            {
                // insertImg_MouseUp opens pictureGrid only if isImgDown is set, so this forward
                // opens the panel only when insertImg_MouseDown also handled the press.
                insertImg_MouseUp(sender, e);
                isPicImgDown = false;
            }
        }

        /// <summary>
        /// Starts GardeFenHSCamera.exe from the Camera folder beside the executable, with that
        /// folder as the working directory. CloseCamera later kills it by process name.
        /// </summary>
        private void GrdHigerMeter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            string strPath = AppDomain.CurrentDomain.BaseDirectory;
            Process p = new Process();
            p.StartInfo.WorkingDirectory = System.Windows.Forms.Application.StartupPath + "\\Camera";
            p.StartInfo.FileName = System.Windows.Forms.Application.StartupPath + "\\Camera\\GardeFenHSCamera.exe";
            p.Start();
        }

        private void ReturnWindows_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The notification window is closed and its static reference cleared before the
            // whiteboard is minimized and ControlDesk is shown with its desktop note.
            if (MyNotification.getInstence() != null) {
                MyNotification.getInstence().Close();
                MyNotification.myNot = null;
            }                   
            MainWindow.GetInstance().WindowState=WindowState.Minimized;

            ControlDesk.GetInstance().Show();
            ControlDesk.GetInstance().ShowDesktopNote();
            MainWindow.GetInstance().CloseAllSecondMenu();
        }

        private void page_previousImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.GetInstance().mainInkCanvas.releaseSelect(double.NaN, double.NaN, true);
            MainWindow.GetInstance().CloseAllSecondMenu();

            // Page numbers start at 1 and map to index currentGridNum − 1 in both inkNames and
            // inkCanvasGrid.Children. On page 1 this returns after releasing the selection and
            // closing menus.
            if (MainWindow.GetInstance().currentGridNum <= 1)
                return;

            // The page being left is saved before currentGridNum changes, since the save uses the
            // current number. On page 3 this saves inkNames[2] and then shows Children[1].
            MainWindow.GetInstance().SaveCurrInkAsPic(MainWindow.GetInstance().inkNames[MainWindow.GetInstance().currentGridNum - 1],null);
            MainWindow.GetInstance().SaveCurrInkAsHmf();
            MainWindow.GetInstance().currentGridNum -= 1;
            MainWindow.GetInstance().LView_ChangeInkCanvas((ZalvaLor.PathGrid)MainWindow.GetInstance().inkCanvasGrid.Children[MainWindow.GetInstance().currentGridNum - 1],false);
            e.Handled = true;

        }

        private void page_nextImg_MouseDown(object sender, MouseButtonEventArgs e)
        {

            MainWindow.GetInstance().mainInkCanvas.releaseSelect(double.NaN, double.NaN, true);
            MainWindow.GetInstance().CloseAllSecondMenu();
            // At the last page, where the number equals the child count, nothing moves. Otherwise
            // page 2 of 4 saves inkNames[1] and shows Children[2].
            if (MainWindow.GetInstance().currentGridNum == MainWindow.GetInstance().inkCanvasGrid.Children.Count)
                return;
            MainWindow.GetInstance().SaveCurrInkAsPic(MainWindow.GetInstance().inkNames[MainWindow.GetInstance().currentGridNum - 1],null);
            MainWindow.GetInstance().SaveCurrInkAsHmf();
            MainWindow.GetInstance().currentGridNum += 1;
            MainWindow.GetInstance().LView_ChangeInkCanvas((ZalvaLor.PathGrid)MainWindow.GetInstance().inkCanvasGrid.Children[MainWindow.GetInstance().currentGridNum - 1],false);
            e.Handled = true;
        }

        public void page_add_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.GetInstance().mainInkCanvas.releaseSelect(double.NaN, double.NaN, true);
            MainWindow.GetInstance().PreviewList_View.Visibility = Visibility.Collapsed;
            MainWindow.GetInstance().CloseAllSecondMenu();
            // Adds a page after the current one through LView_Add, after the preview list and
            // menus are closed.
            MainWindow.GetInstance().LView_Add(Common.GlobalConst.AddInkCanvasEnum.NEXT, false);
        }

        private void numStackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.GetInstance().CloseAllSecondMenu();
            if (MainWindow.GetInstance().PreviewList_View.Visibility != Visibility.Visible)
            {
                MainWindow.GetInstance().PreviewList_View.Visibility = Visibility.Visible;
                // The scroll offset assumes 171 units per preview plus an offset of 85. Page 2
                // stays at the top; page 5 scrolls to (5 − 3)·171 + 85 = 427.
                if (MainWindow.GetInstance().currentGridNum < 4)
                {
                    MainWindow.GetInstance().PreviewList_View.sfScrollView.ScrollToTop();
                }
                else
                {
                    MainWindow.GetInstance().PreviewList_View.sfScrollView.ScrollToVerticalOffset((MainWindow.GetInstance().currentGridNum - 3) * 171 + 85);
                }

                // An empty preview list is seeded with a view of the current page.
                if (MainWindow.GetInstance().PreviewList_View.leftCanvas.Children.Count == 0)
                {
                    MainWindow.GetInstance().PreviewList_View.AddView(MainWindow.GetInstance().mainInkCanvas.currPathGrid);
                }

                // The picture refresh is deferred by a 1 ms one-shot timer. It first saves the
                // current page's picture under a lock on inkNames, then gives each preview its
                // page's picture.
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(1);
                timer.Tick += (o,e1)=> {
                    this.Dispatcher.Invoke(() => {
                        lock (MainWindow.GetInstance().inkNames)
                        {
                            MainWindow.GetInstance().SaveCurrInkAsPic(MainWindow.GetInstance().inkNames[MainWindow.GetInstance().currentGridNum - 1],null);
                        }
                        int i = 0;
                        // Previews get inkNames entries in child order, so the i-th ViewInkCanvas
                        // shows the i-th page's picture. Non-preview children do not advance i.
                        foreach (object o1 in MainWindow.GetInstance().PreviewList_View.leftCanvas.Children)
                        {
                            if (o1 is ViewInkCanvas)
                            {
                                ViewInkCanvas cp = o1 as ViewInkCanvas;
                                cp.SetInkPic(MainWindow.GetInstance().inkNames[i++]);
                            }
                        }
                    });
                    timer.Stop();
                };
                timer.Start();
            }
            else
            {
                MainWindow.GetInstance().PreviewList_View.Visibility = Visibility.Collapsed;
            }

            // This runs whether the list was opened or closed. The add button is hidden on every
            // preview and shown only on the current page's. It requires that
            // Children[currentGridNum − 1] is a ViewInkCanvas.
            foreach (object o in MainWindow.GetInstance().PreviewList_View.leftCanvas.Children)
            {
                if (o is ViewInkCanvas)
                {
                    ViewInkCanvas cp = o as ViewInkCanvas;
                    cp.HiddenAdd();
                }
            }

            int count = MainWindow.GetInstance().PreviewList_View.leftCanvas.Children.Count;
            int ss = MainWindow.GetInstance().currentGridNum;
            ViewInkCanvas controlPreview = (ViewInkCanvas)MainWindow.GetInstance().PreviewList_View.leftCanvas.Children[MainWindow.GetInstance().currentGridNum - 1];
            controlPreview.ShowAdd();
        }

        public void CloseWB_Page_Menu()
        {
            // Hides only the page preview list; tool panels are closed by CloseWB_Tool_Menu.
            MainWindow.GetInstance().PreviewList_View.Visibility = Visibility.Collapsed;
        }

        private void Pen_MouseDown(object sender, MouseButtonEventArgs e)
        {


            (e.Source as UIElement).CaptureMouse();


            // Moves the selection indicator to the pen position with margin (25, 0, 10, 0) and
            // hides the selection background, then applies the usual panel toggle to Brush_Pen.
            Thickness th = new Thickness();
            th.Left = 25.0;
            th.Top = 0;
            th.Right = 10;
            th.Bottom = 0;
            this.SelectGrid.Margin = th;
            selectImgBg.Visibility = Visibility.Collapsed;


            if (Brush_Pen.Visibility == Visibility.Visible)
            {
                Brush_Pen.Visibility = Visibility.Collapsed;
            }
            else
            {
                isPenImgDown = true;
            }
            MainWindow.GetInstance().CloseAllSecondMenu();
            MainWindow.GetInstance().mainInkCanvas.releaseSelect(double.NaN, double.NaN, true);
            MainWindow.GetInstance().PreviewList_View.Visibility = Visibility.Collapsed;
            e.Handled = true;
        }

        private void Pen_MouseUp(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).ReleaseMouseCapture();
            if (isPenImgDown)
            {
                // ManualUpWhileChangeMode is called on the canvas before ChangePen, and then the
                // pen panel opens.
                MainWindow.GetInstance().mainInkCanvas.ManualUpWhileChangeMode();
                MainWindow.GetInstance().ChangePen();
                Brush_Pen.Visibility = Visibility.Visible;
                isPenImgDown = false;
            }
            // Unlike the other panel releases, the event is marked handled even without a matching
            // press.
            e.Handled = true;
        }

        public void CloseWB_Tool_Menu()
        {

            // Hides all six tool pop-ups. The window and max layout handlers call it before
            // resizing, so no panel stays open across the switch.
            moreGrid.Visibility = Visibility.Collapsed;

            Brush_Pen.Visibility = Visibility.Collapsed;
            grid_teachTool.Visibility = Visibility.Collapsed;
            figureGrid.Visibility = Visibility.Collapsed;
            eraserGrid.Visibility = Visibility.Collapsed;
            pictureGrid.Visibility = Visibility.Collapsed;
        }

        public void ClearAllPenState()
        {
        }
    }
}
