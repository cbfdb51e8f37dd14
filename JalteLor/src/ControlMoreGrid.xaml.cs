/*
 * Handles the whiteboard's more menu: opening an .hmf file, the settings panel and its callbacks,
 * and sharing the board by scan code or by mail. Opening asks whether to save first whenever the
 * current PathGrid holds anything. Both sharing paths first save the current page as a picture and
 * as hmf and send a request through MainWindow. A 500 ms DispatcherTimer then runs the next step,
 * and the mail path waits one more second before MailShare opens. Background choices from the
 * settings panel are applied to the current PathGrid at once and written into JalteLor.exe.config
 * in the program folder.
 */
using Common;
using ZalvaLor;
using JalteLor.CustomEnum;
using JalteLor.ToastXaml;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;

namespace JalteLor
{
    public partial class ControlMoreGrid : UserControl
    {
        /// <summary>
        /// Kept as fields so that a new tap can stop and replace a timer still pending from the
        /// previous tap.
        /// </summary>
        private DispatcherTimer shareMailTimer = null; //邮件分享计时器
        private DispatcherTimer shareCodeTimer = null;//文件分享计时器

        public ControlMoreGrid()
        {
            InitializeComponent();
        }

        long downCloseTime = 0;//按下关闭的时间，用于短按关闭
        bool isCloseDown = false;//判断是否按下关闭按钮
        private void OpenHmf_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Ticks are 100 ns units, so dividing by 10000 gives milliseconds for the short-press
            // test in OpenHmf_MouseUp.
            downCloseTime = DateTime.Now.Ticks / 10000;

            isCloseDown = true;
        }

        /// <summary>
        /// Acts only on a short press. Down at 1000 ms and up at 1400 ms gives 400, which is under
        /// 500, so the open flow runs. A hold of 500 ms or more does nothing beyond closing the
        /// second menus.
        /// </summary>
        private void OpenHmf_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MainWindow.GetInstance().CloseAllSecondMenu();

            long upTime = DateTime.Now.Ticks / 10000;

            if (upTime - downCloseTime < 500)
            {
                // The board counts as empty only when the text, image, figure and stroke
                // collections are all zero. In that case the picker opens straight away with no
                // save prompt.
                if (MainWindow.GetInstance().mainInkCanvas.currPathGrid.wenLiList.Count == 0 && MainWindow.GetInstance().mainInkCanvas.currPathGrid.imgList.Count == 0 && MainWindow.GetInstance().mainInkCanvas.currPathGrid.figureList.Count == 0 && MainWindow.GetInstance().mainInkCanvas.currPathGrid.figureList.Count == 0 && MainWindow.GetInstance().mainInkCanvas.currPathGrid.strokes.Count == 0)
                {
                    System.Windows.Forms.OpenFileDialog file = new System.Windows.Forms.OpenFileDialog();
                    // Starts in the meeting folder under GlobalConst.DEFAULT_PATH and lists only
                    // .hmf files. RestoreDirectory puts the current directory back after the
                    // dialog closes.
                    file.InitialDirectory = GlobalConst.DEFAULT_PATH + "\\meeting";
                    file.Filter = "hmf文件|*.hmf";
                    file.RestoreDirectory = true;
                    file.FilterIndex = 1;
                    if (file.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string fileName = Path.GetFullPath(file.FileName);
                        MainWindow.GetInstance().loadHmfFile(fileName);
                        e.Handled = true;
                    }
                }
                else
                {
                    // There are three outcomes. sure saves and then opens the picker, nosave opens
                    // the picker without saving, and cancle closes the prompt and loads nothing.
                    OpenHmfDialog dialog = OpenHmfDialog.GetInstance("是否要保存当前白板内容？");
                    dialog.sure += () =>
                    {
                        dialog.CloseDialog();
                        ControlWBBottom.GetInstance().Save_MouseDown(null,null);

                        // The picker opens one second after Save_MouseDown is called, from a
                        // one-shot timer that stops itself on its first tick.
                        DispatcherTimer timer = new DispatcherTimer();
                        timer.Interval = new TimeSpan(0, 0, 0, 1);
                        timer.Tick += delegate (object s, EventArgs e1)
                        {
                            timer.Stop();
                            System.Windows.Forms.OpenFileDialog file = new System.Windows.Forms.OpenFileDialog();
                            file.InitialDirectory = GlobalConst.DEFAULT_PATH + "\\meeting";
                            file.Filter = "hmf文件|*.hmf";
                            file.RestoreDirectory = true;
                            file.FilterIndex = 1;
                            if (file.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                string fileName = Path.GetFullPath(file.FileName);
                                MainWindow.GetInstance().loadHmfFile(fileName);
                                e.Handled = true;
                            }
                        };
                        timer.Start();
                    };
                    dialog.cancle += () =>
                    {
                        dialog.CloseDialog();
                    };
                        dialog.nosave += () =>
                        {
                        dialog.CloseDialog();
                            System.Windows.Forms.OpenFileDialog file = new System.Windows.Forms.OpenFileDialog();
                            file.InitialDirectory = GlobalConst.DEFAULT_PATH + "\\meeting";
                            file.Filter = "hmf文件|*.hmf";
                            file.RestoreDirectory = true;
                            file.FilterIndex = 1;
                            if (file.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                string fileName = Path.GetFullPath(file.FileName);
                                MainWindow.GetInstance().loadHmfFile(fileName);
                                e.Handled = true;
                            }
                        };
                    dialog.Show();
                }               
            }

            isCloseDown = false;
        }
        private void Setting_MouseDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // 关闭所有二级菜单
            MainWindow.GetInstance().CloseAllSecondMenu();

            // Hooks the clock, background and pen-tip callbacks to the settings singleton, then
            // opens the panel with the current page's Background.
            WhiteBoardSetting ws = WhiteBoardSetting.getInstence();
            ws. showClock += new WhiteBoardSetting.SHOWCLOCK(ScSetting_showClock);
            ws.changeBg += new WhiteBoardSetting.CHANGEBG(ScSetting_changeBg);
            ws.changePenPeak += new WhiteBoardSetting.CHANGEPENPEAK(ScSetting_changePenPeak);
            ws.showScset(MainWindow.GetInstance().mainInkCanvas.currPathGrid.Background);
        }

        /// <summary>
        /// The string's form picks the kind of background. A leading # is a colour, the bundled
        /// img/lc_background.png is the default picture, and anything else is a picture path
        /// relative to the program folder. Each kind is shown at once, then written to
        /// JalteLor.exe.config under BackgroundType and the matching value key.
        /// </summary>
        private void ScSetting_changeBg(string color)
        {
            if (color.StartsWith("#"))
            {
                // BrushConverter parses a string such as #FFFFFF into a brush. A string it cannot
                // parse throws here, before any config work.
                System.Windows.Media.BrushConverter brushConverter = new System.Windows.Media.BrushConverter();
                System.Windows.Media.Brush brush = (System.Windows.Media.Brush)brushConverter.ConvertFromString(color);
                MainWindow.GetInstance().mainInkCanvas.currPathGrid.Background = brush;

                try
                {
                    XmlDocument doc = new XmlDocument();
                    // With XmlResolver null, no external resources are resolved while the config
                    // loads.
                    doc.XmlResolver = null;
                    string exePath = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
                    doc.Load(exePath);
                    // Every add element is scanned, but only the BackgroundColor and
                    // BackgroundType entries are changed, and the matching PathGrid fields are
                    // updated in the same pass. A missing file, or an add element without a key
                    // attribute, throws and is logged, and doc.Save is skipped.
                    XmlNodeList nodeList = doc.GetElementsByTagName("add");
                    for (int i = 0; i < nodeList.Count; i++)
                    {
                        XmlAttribute attrKey = nodeList[i].Attributes["key"];
                        if (attrKey.Value.Equals("BackgroundColor"))
                        {
                            attrKey = nodeList[i].Attributes["value"];
                            attrKey.Value = color;

                            MainWindow.GetInstance().mainInkCanvas.currPathGrid.currBackgroundColor = color;
                        }
                        else if (attrKey.Value.Equals("BackgroundType"))
                        {
                            attrKey = nodeList[i].Attributes["value"];
                            attrKey.Value = "color";

                            MainWindow.GetInstance().mainInkCanvas.currPathGrid.currBackgroundType = "color";
                        }
                        else
                        {
                            //其他属性，不用设置
                        }
                    }
                    doc.Save(exePath);
                }
                catch (Exception ex)
                {
                    GlobalConst.SAGER_REC_LOG("配置文件解析错误:" + ex.ToString(), GlobalConst.DebugLevelType.HIGH);
                }

                // Third marks the colour kind. It is set after the config write, even when that
                // write failed.
                MainWindow.GetInstance().mainInkCanvas.currPathGrid.BackgroundManage = PathGrid.SelectedBackgroundManage.Third;
                MainWindow.GetInstance().currBackground = PathGrid.SelectedBackgroundManage.Third;
            }
            else if (color.Contains("img/lc_background.png"))
            {
                // Loaded from the relative img/lc_background.png and recorded as First before the
                // config write. The config stores the passed string as BackgroundImagePath and
                // defaultImage as the type.
                MainWindow.GetInstance().mainInkCanvas.currPathGrid.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("img/lc_background.png", UriKind.Relative)));
                MainWindow.GetInstance().mainInkCanvas.currPathGrid.BackgroundManage = PathGrid.SelectedBackgroundManage.First;
                MainWindow.GetInstance().currBackground = PathGrid.SelectedBackgroundManage.First;

                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    string exePath = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
                    doc.Load(exePath);
                    XmlNodeList nodeList = doc.GetElementsByTagName("add");
                    for (int i = 0; i < nodeList.Count; i++)
                    {
                        XmlAttribute attrKey = nodeList[i].Attributes["key"];
                        if (attrKey.Value.Equals("BackgroundImagePath"))
                        {
                            attrKey = nodeList[i].Attributes["value"];
                            attrKey.Value = color;

                            MainWindow.GetInstance().mainInkCanvas.currPathGrid.currBackImagePath = color;
                        }
                        else if (attrKey.Value.Equals("BackgroundType"))
                        {
                            attrKey = nodeList[i].Attributes["value"];
                            attrKey.Value = "defaultImage";

                            MainWindow.GetInstance().mainInkCanvas.currPathGrid.currBackgroundType = "defaultImage";
                        }
                        else
                        {
                            //其他属性，不用设置
                        }
                    }
                    doc.Save(exePath);
                }
                catch (Exception ex)
                {
                    GlobalConst.SAGER_REC_LOG("配置文件解析错误:" + ex.ToString(), GlobalConst.DebugLevelType.HIGH);
                }
            }
            else
            {
                LogHelper.Info("==================================="+System.Windows.Forms.Application.StartupPath + "\\" + color);
                // The string is appended to the program folder, so img\a.png becomes
                // StartupPath\img\a.png, and it is loaded through FileUtils.getThumbnailImg. The
                // kind is recorded as Second, and the config gets the string itself with
                // customImage as the type.
                MainWindow.GetInstance().mainInkCanvas.currPathGrid.Background = new System.Windows.Media.ImageBrush(FileUtils.getThumbnailImg(System.Windows.Forms.Application.StartupPath + "\\" + color));
                MainWindow.GetInstance().mainInkCanvas.currPathGrid.BackgroundManage = PathGrid.SelectedBackgroundManage.Second;
                MainWindow.GetInstance().currBackground = PathGrid.SelectedBackgroundManage.Second;

                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    string exePath = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
                    doc.Load(exePath);
                    XmlNodeList nodeList = doc.GetElementsByTagName("add");
                    for (int i = 0; i < nodeList.Count; i++)
                    {
                        XmlAttribute attrKey = nodeList[i].Attributes["key"];
                        if (attrKey.Value.Equals("BackgroundImagePath"))
                        {
                            attrKey = nodeList[i].Attributes["value"];
                            attrKey.Value = color;

                            MainWindow.GetInstance().mainInkCanvas.currPathGrid.currBackImagePath = color;
                        }
                        else if (attrKey.Value.Equals("BackgroundType"))
                        {
                            attrKey = nodeList[i].Attributes["value"];
                            attrKey.Value = "customImage";

                            MainWindow.GetInstance().mainInkCanvas.currPathGrid.currBackgroundType = "customImage";
                        }
                        else
                        {
                            //其他属性，不用设置
                        }
                    }
                    doc.Save(exePath);
                }
                catch (Exception ex)
                {
                    GlobalConst.SAGER_REC_LOG("配置文件解析错误:" + ex.ToString(), GlobalConst.DebugLevelType.HIGH);
                }
            }
        }

        private void ScSetting_changePenPeak(bool hasPenPeak)
        {
        }

        private void Code_MouseDown(object sender,System.Windows.Input.TouchEventArgs e)
        {
            MainWindow.GetInstance().CloseAllSecondMenu();

            // currentGridNum is used as a 1-based page number, so page 1 is saved under
            // inkNames[0].
            MainWindow.GetInstance().SaveCurrInkAsPic(MainWindow.GetInstance().inkNames[MainWindow.GetInstance().currentGridNum - 1], null);
            MainWindow.GetInstance().SaveCurrInkAsHmf();

            // The command is built from fixed hex bytes, then the value CalcXOR returns for the
            // bytes from 06 onward, then BB CC. It is sent with the tag 12005.
            string cmd = "DD FF 00 06 C1 58 00 00 01";
            string xor = MainWindow.GetInstance().CalcXOR("06 C1 58 00 00 01");
            cmd = cmd + " " + xor + " BB CC";
            MainWindow.GetInstance().SendCMDMsg(cmd, "12005");

            // Stopping any pending timer first means that quick repeated taps leave only the last
            // 500 ms delay running.
            if (shareCodeTimer != null)
            {
                shareCodeTimer.Stop();
                shareCodeTimer = null;
            }
            shareCodeTimer = new DispatcherTimer();
            shareCodeTimer.Tick += new EventHandler(shareCodeTimer_Tick);
            shareCodeTimer.Interval = TimeSpan.FromMilliseconds(500);
            shareCodeTimer.Start();
        }

        private void Mail_MouseDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            MainWindow.GetInstance().CloseAllSecondMenu();

            MyNotification.getInstence().showMessage("文件准备中，请稍等...", false, false);

            MainWindow.GetInstance().SaveCurrInkAsPic(MainWindow.GetInstance().inkNames[MainWindow.GetInstance().currentGridNum - 1], null);
            MainWindow.GetInstance().SaveCurrInkAsHmf();
            // Unlike the code share, this path shows a waiting notice first and sends a text query
            // with code 11022.
            MainWindow.GetInstance().sendMsg("fromwhiteboard:mailinfosquery:", 11022);

            if (shareMailTimer != null)
            {
                shareMailTimer.Stop();
                shareMailTimer = null;
            }
            shareMailTimer = new DispatcherTimer();
            shareMailTimer.Tick += new EventHandler(shareMailTimer_Tick);
            shareMailTimer.Interval = TimeSpan.FromMilliseconds(500);
            shareMailTimer.Start();
        }

        /// <summary>
        /// Stops its own timer, so it runs once per tap. Both branches show ScanCodeShare, zip the
        /// SaveInkPic cache folder into exportTempdirname plus .zip, and upload the archive. On a
        /// local network the loading view is hidden and UploadFileLocalNetWork is used. Otherwise
        /// the loading view is shown, onStart runs, and UploadFile sends the archive.
        /// </summary>
        private void shareCodeTimer_Tick(object sender, EventArgs e)
        {
            shareCodeTimer.Stop();
            if(MainWindow.GetInstance().isLocalNetWork)
            {
                ScanCodeShare.getInstence(this.ActualWidth, this.Height).loadShowView.Visibility = Visibility.Collapsed;
                ScanCodeShare.getInstence(1920, 1080).Show();
                string dic = Common.GlobalConst.MidevelPath + "\\Cache\\SaveInkPic";
                string target = MainWindow.GetInstance().exportTempdirname + ".zip";
                FileUtils.ZipFileFromDirectory(dic, target, 6);
                if (!bool.Equals(target, null))
                {
                    ScanCodeShare.getInstence(this.ActualWidth, this.ActualHeight).UploadFileLocalNetWork(target);
                }
                else
                {
                    ScanCodeShare.getInstence(1920, 1080).onFailLocalNetWork();
                }
            }
            else
            {
                ScanCodeShare.getInstence(this.ActualWidth, this.Height).loadShowView.Visibility = Visibility.Visible;
                ScanCodeShare.getInstence(1920, 1080).Show();
                ScanCodeShare.getInstence(1920, 1080).onStart();
                string dic = Common.GlobalConst.MidevelPath + "\\Cache\\SaveInkPic";
                string target = MainWindow.GetInstance().exportTempdirname + ".zip";
                FileUtils.ZipFileFromDirectory(dic, target, 6);
                if (!bool.Equals(target, null))
                {
                    ScanCodeShare.getInstence(this.ActualWidth, this.ActualHeight).UploadFile(target);
                }
                else
                {
                    ScanCodeShare.getInstence(1920, 1080).onFail();
                }
            }
           
            
        }

        /// <summary>
        /// Runs once per tap. A null, empty or whitespace path from saveMailPDFWithRetun ends the
        /// flow with nothing shown. Otherwise MailShare opens one second later with pdfName and
        /// that path, and it reports back through Ms_opreateFinish.
        /// </summary>
        private void shareMailTimer_Tick(object sender, EventArgs e)
        {
            shareMailTimer.Stop();

            string uploadPDFPath = MainWindow.GetInstance().saveMailPDFWithRetun();        
            if (!string.IsNullOrWhiteSpace(uploadPDFPath))
            {
                DispatcherTimer timer = new DispatcherTimer();                        
                timer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
                timer.Tick += delegate (object s, EventArgs e1)
                {
                    timer.Stop();
                    timer = null;
                   
                    MailShare ms = MailShare.getInstence(MainWindow.GetInstance());
                    ms.opreateFinish += new MailShare.OPREATEFINISH(Ms_opreateFinish);
                    ms.showMs(MainWindow.GetInstance().pdfName,uploadPDFPath);
                };
                // Setting IsEnabled to true starts the timer, just as Start() would.
                timer.IsEnabled = true;
            }
        }

        /// <summary>
        /// A successful mail operation gets a normal notice, and a failed one gets an error notice
        /// on the main window.
        /// </summary>
        private void Ms_opreateFinish(string msg, bool result)
        {
            if (result)
            {
                MyNotification.getInstence().showMessage(msg);
            }
            else
            {
                MyNotification.getInstence().showErrorMessage(msg,MainWindow.GetInstance());
            }
        }

        /// <summary>
        /// Stores the flag on MainWindow and shows or collapses the time label; Collapsed also
        /// frees the label's layout space.
        /// </summary>
        private void ScSetting_showClock(bool flag)
        {
            MainWindow.GetInstance().showclock = flag;
            if (flag)
            {
                MainWindow.GetInstance().Lable_time.Visibility = Visibility.Visible;
            }
            else
            {
                MainWindow.GetInstance().Lable_time.Visibility = Visibility.Collapsed;
            }
        }
    }
}
