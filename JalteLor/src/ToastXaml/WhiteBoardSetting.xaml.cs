/*
 * A settings window for the whiteboard that picks the canvas background from preset colors, preset
 * images or imported custom PNGs, and toggles the clock, single- versus multi-person writing and
 * graphic mode. Each choice is saved by rewriting the value attributes of matching add elements in
 * JalteLor.exe.config beside the executable. It is also copied onto the MainWindow singleton and
 * its ink canvas, or announced through the changeBg and showClock events. Custom slots live in
 * customWrapPanel: each Grid's first child is a RadioButton whose Name is the config key and whose
 * Tag holds the stored image name or "addCustom" for an empty slot. One window is shared through a
 * static field that getInstence fills and closing clears.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ZalvaLor;
using System.IO;
using System.Xml;
using System.Windows.Media;
using Microsoft.Surface.Presentation.Controls;
using System.Drawing;
using Common;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// WhiteBoardSetting.xaml 的交互逻辑
    /// </summary>
    public partial class WhiteBoardSetting : Window
    {
        /// <summary>
        /// The shared window; created lazily by getInstence and reset to null when the window
        /// closes, so the next getInstence builds a fresh one.
        /// </summary>
        private static WhiteBoardSetting scset;
        /// <summary>
        /// Touch points counted by Grid_PreviewTouchDown since the last preview touch-up; every
        /// preview touch-up resets it to zero.
        /// </summary>
        private int figurecount = 0;
        /// <summary>
        /// Set by Grid_PreviewTouchUp when the count is a multiple of five; Grid_TouchUp then skips
        /// closing once and clears it.
        /// </summary>
        private bool isFiveFingerOper = false;

        /// <summary>
        /// Subscribers receive either a brush text starting with "#" or a relative image path of
        /// the form "img/&lt;name&gt;.png".
        /// </summary>
        public delegate void CHANGEBG(string color);

        public event CHANGEBG changeBg;

        public delegate void CHANGEPENPEAK(bool hasPenPeak);

        public event CHANGEPENPEAK changePenPeak;

        /// <summary>
        /// Raised by clock_switch with the new visibility, after the config entry and
        /// MainWindow.showclock have been updated.
        /// </summary>
        public delegate void SHOWCLOCK(bool flag);

        public event SHOWCLOCK showClock;

        /// <summary>
        /// Pairs an imported file's full path with the thumbnail from FileUtils.getThumbnailImg80,
        /// while the import thread builds the list that the UI thread then assigns to slots.
        /// </summary>
        public class TmpClass
        {
            public TmpClass(string name, BitmapImage bmpImg)
            {
                this.name = name;
                this.bmpImg = bmpImg;
            }

            public string name { get; set; }
            public BitmapImage bmpImg { get; set; }
        }

        /// <summary>
        /// Creates the window on the first call and returns that same instance until it is closed;
        /// showScset is then used to display it.
        /// </summary>
        public static WhiteBoardSetting getInstence()
        {
            if (scset == null)
            {
                scset = new WhiteBoardSetting();
            }
            return scset;
        }

        /// <summary>
        /// True while a window made by getInstence has not yet been closed.
        /// </summary>
        public static bool Exist() {
            if (scset == null)
                return false;
            else
                return true;
        }

        /// <summary>
        /// After the XAML loads, custom slots and the version label are filled from the config
        /// file. The worker thread only passes the lambda to Dispatcher.Invoke, so the body runs on
        /// the UI thread once the dispatcher gets to it, which can be after the constructor has
        /// returned.
        /// </summary>
        public WhiteBoardSetting()
        {
            this.InitializeComponent();

            List<BitmapImage> source = new List<BitmapImage>();
            Thread thdProcessing = new Thread(() =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
                    // The config is opened by explicit path instead of the running process's
                    // cached settings, so values that other methods wrote through XmlDocument are
                    // read back here.
                    configFile.ExeConfigFilename = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
                    System.Configuration.Configuration currentConfig = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
                    AppSettingsSection appsection = currentConfig.AppSettings;

                    try
                    {
                        // The slot RadioButton's Name is the appSettings key for the stored image
                        // name without extension; for example, a stored value "sea0412101530"
                        // loads img\sea0412101530.png.
                        foreach (Grid grid in customWrapPanel.Children)
                        {
                            RadioButton rbt = grid.Children[0] as RadioButton;
                            string fileName = appsection.Settings[rbt.Name].Value;
                            // Slots whose setting is empty or whose PNG is missing keep the Tag
                            // and Background they were given in XAML.
                            if (!string.IsNullOrEmpty(fileName) && File.Exists(System.Windows.Forms.Application.StartupPath + "\\img\\" + fileName + ".png"))
                            {
                                rbt.Tag = fileName;
                                BitmapImage bmpImg = FileUtils.getThumbnailImg80(System.Windows.Forms.Application.StartupPath + "\\img\\" + fileName + ".png");
                                rbt.Background = new ImageBrush(bmpImg);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error("自定义背景图片加载出错：" + ex.ToString());
                    }

                    string version = appsection.Settings["WhiteBoardVersion"].Value;
                    // The label shows the stored WhiteBoardVersion value after the "软件版本：V"
                    // prefix.
                    SoftWareVersion.Text = "软件版本：V" + version;
                });
            });
            thdProcessing.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive at exit; this one ends as soon
            // as the Invoke call returns.
            thdProcessing.IsBackground = true;
            thdProcessing.Start();
        }

        /// <summary>
        /// Touching this image closes the window; Window_Closed then clears the shared instance.
        /// </summary>
        private void Image_MouseDown(object sender, TouchEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shows the window after syncing it with the current state. The clock switch image and
        /// knob follow MainWindow.showclock; a right margin of 18 shifts the knob into the off
        /// position. The background radio button matching the current canvas brush is checked. The
        /// window is then centered and shown.
        /// </summary>
        public void showScset(System.Windows.Media.Brush background)
        {
            if (MainWindow.GetInstance().showclock)
            {
                clockSwitch.Source = new BitmapImage(new Uri("/img/1080P/ic_switch_on_68x36.png", UriKind.Relative));
                clockSwitchSlider.Margin = new Thickness(0, 0, 0, 0);
            }
            else
            {
                clockSwitch.Source = new BitmapImage(new Uri("/img/1080P/ic_switch_off_68x36.png", UriKind.Relative));
                clockSwitchSlider.Margin = new Thickness(0, 0, 18, 0);
            }
            try
            {
                int i = 0;//第一个选项是导入图片，不算做设置选项
                foreach (RadioButton rb in bgWrapPanel.Children)
                {
                    // When the canvas uses any ImageBrush, only the first button is checked,
                    // because i is zero only on the first pass.
                    if (i == 0 && background is ImageBrush)
                    {
                        rb.IsChecked = true;
                    }
                    else
                    {
                        // Color backgrounds match by their text form; for example, two
                        // SolidColorBrushes of the same color both print as the same #AARRGGBB
                        // string.
                        if (background.ToString().Equals(rb.Background.ToString()))
                        {
                            rb.IsChecked = true;
                        }
                        else
                        {
                            rb.IsChecked = false;
                        }
                    }
                    i++;
                }
            }
            catch (Exception ee)
            {
                // A null background throws at ToString and is logged here; the window is still
                // centered and shown afterwards.
                GlobalConst.SAGER_REC_LOG("设置画布颜色错误：" + ee.ToString(), GlobalConst.DebugLevelType.Normal);
            }

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Show();
        }

        /// <summary>
        /// Flips the clock setting. The clockShow value is written as bool.ToString() text ("True"
        /// or "False"). MainWindow.showclock is updated, showClock is raised and the switch image
        /// and knob are moved. The document is saved once after either branch.
        /// </summary>
        private void clock_switch(object sender, MouseButtonEventArgs e)
        {
            XmlDocument xDoc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities referenced by the
            // file.
            xDoc.XmlResolver = null;
            string fileName = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
            xDoc.Load(fileName);

            // Every add element in the whole file is scanned, and each one whose key matches is
            // updated, not only the first.
            XmlNodeList nodeList = xDoc.GetElementsByTagName("add");
            if (MainWindow.GetInstance().showclock)
            {
                for (int i = 0; i < nodeList.Count; i++)
                {
                    XmlAttribute attr = nodeList[i].Attributes["key"];
                    if (attr.Value.Equals("clockShow"))
                    {
                        attr = nodeList[i].Attributes["value"];
                        attr.Value = false.ToString();
                    }
                }
                MainWindow.GetInstance().showclock = false;
                showClock.Invoke(false);
                clockSwitch.Source = new BitmapImage(new Uri("/img/1080P/ic_switch_off_68x36.png", UriKind.Relative));
                clockSwitchSlider.Margin = new Thickness(0, 0, 18, 0);
            }
            else
            {
                for (int i = 0; i < nodeList.Count; i++)
                {
                    XmlAttribute attr = nodeList[i].Attributes["key"];
                    if (attr.Value.Equals("clockShow"))
                    {
                        attr = nodeList[i].Attributes["value"];
                        attr.Value = true.ToString();
                    }
                }
                MainWindow.GetInstance().showclock = true;
                showClock.Invoke(true);
                clockSwitch.Source = new BitmapImage(new Uri("/img/1080P/ic_switch_on_68x36.png", UriKind.Relative));
                clockSwitchSlider.Margin = new Thickness(0, 0, 0, 0);
            }
            // Writes the whole document back to the same path, so the change is read on the next
            // start.
            xDoc.Save(fileName);
        }

        private void SinglePersonWrite(object sender, MouseButtonEventArgs e)
        {
            SetSinglePersonWrite();
        }

        /// <summary>
        /// Shared by the mouse and click handlers. It stores isSingleWriteMode as "True", sets the
        /// MainWindow and static canvas flags, and checks SinglePerson while unchecking ManyPerson.
        /// The pen is then rebuilt, unless the canvas is in background-selection mode.
        /// </summary>
        private void SetSinglePersonWrite()
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            string fileName = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
            xDoc.Load(fileName);

            XmlNodeList nodeList = xDoc.GetElementsByTagName("add");
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlAttribute attr = nodeList[i].Attributes["key"];
                if (attr.Value.Equals("isSingleWriteMode"))
                {
                    attr = nodeList[i].Attributes["value"];
                    attr.Value = true.ToString();
                    // Set inside the loop, so MainWindow's flag changes only when the key exists
                    // in the file.
                    MainWindow.GetInstance().isSingleWriteMode = true;
                }
            }
            xDoc.Save(fileName);
            SinglePerson.IsChecked = true;
            ManyPerson.IsChecked = false;
            // Set before ChangePen runs, so the pen is rebuilt after the mode has switched.
            ZalvaLor.GardeFenInkCanvas.SingleWriteModeFlag = true;
            if (MainWindow.GetInstance().mainInkCanvas.CurrSettingMode != ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.BgSelected)//背景选择模式下不切换画笔
            {
                MainWindow.GetInstance().ChangePen();
            }
        }

        private void ManyPersonWrite(object sender, MouseButtonEventArgs e)
        {
            SetManyPersonWrite();
        }

        /// <summary>
        /// Multi-person mode also switches graphic mode fully off: the config graphicMode entry,
        /// MainWindow.graphicModeFlag, the canvas graphicMode and gridMode, and the switch image.
        /// This matches graphicImg_MouseDown, which turns graphic mode on only while SinglePerson
        /// is checked.
        /// </summary>
        private void SetManyPersonWrite()
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            string fileName = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
            xDoc.Load(fileName);

            XmlNodeList nodeList = xDoc.GetElementsByTagName("add");
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlAttribute attr = nodeList[i].Attributes["key"];
                if (attr.Value.Equals("isSingleWriteMode"))
                {
                    attr = nodeList[i].Attributes["value"];
                    attr.Value = false.ToString();
                    MainWindow.GetInstance().isSingleWriteMode = false;
                }
                else if (attr.Value.Equals("graphicMode"))
                {
                    attr = nodeList[i].Attributes["value"];
                    attr.Value = false.ToString();
                }
            }
            xDoc.Save(fileName);
            ManyPerson.IsChecked = true;
            SinglePerson.IsChecked = false;
            ZalvaLor.GardeFenInkCanvas.SingleWriteModeFlag = false;
            MainWindow.GetInstance().graphicModeFlag = false;
            MainWindow.GetInstance().mainInkCanvas.graphicMode = false;
            MainWindow.GetInstance().mainInkCanvas.gridMode = false;
            penFrontSwitch.Source = new BitmapImage(new Uri("/img/1080P/ic_switch_off_68x36.png", UriKind.Relative));
            penFrontSwitchSlider.Margin = new Thickness(0, 0, 18, 0);
            if (MainWindow.GetInstance().mainInkCanvas.CurrSettingMode != ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.BgSelected)//背景选择模式下不切换画笔
            {
                MainWindow.GetInstance().ChangePen();
            }
        }

        /// <summary>
        /// Handles preset background buttons. A Background whose text starts with "#" is a solid
        /// color, and its text (such as "#FFFFFFFF") is sent. Any other button sends an image path
        /// built from its Name; for example, Name bg1 gives "img/bg1.png".
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb.Background.ToString().StartsWith("#"))
            {
                // The empty-string concatenation turns the brush into its text form.
                changeBg.Invoke("" + rb.Background + "");
            }
            else
            {
                changeBg.Invoke("img/" + rb.Name + ".png");
            }
        }

        /// <summary>
        /// Custom slots sit in separate Grids, so the clicked slot is checked and every other slot
        /// is unchecked here one by one. Only a slot holding an image raises changeBg, with
        /// "img/&lt;Tag&gt;.png". Clicking an empty "addCustom" slot changes nothing else.
        /// </summary>
        private void CustomRadioButton_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;

            try
            {
                foreach (Grid grid in customWrapPanel.Children)
                {
                    RadioButton rbt = grid.Children[0] as RadioButton;
                    if (rbt != rb)
                    {
                        rbt.IsChecked = false;
                    }
                    else
                    {
                        rb.IsChecked = true;
                    }
                }
                if (rb.Tag.ToString() != "addCustom")
                {
                    changeBg.Invoke("img/" + rb.Tag + ".png");
                }
            }
            catch (Exception ee)
            {
                GlobalConst.SAGER_REC_LOG("切换自定义背景失败：" + ee.ToString(), GlobalConst.DebugLevelType.Normal);
            }
        }

        /// <summary>
        /// Clearing the static field makes Exist return false and makes the next getInstence build
        /// a new window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (scset != null)
            {
                scset = null;
            }
        }

        /// <summary>
        /// Guarded by scset, so a second call after the window has closed does nothing.
        /// </summary>
        private void CloseWindow()
        {
            if (scset != null)
            {
                this.Close();
                scset = null;
            }
        }

        /// <summary>
        /// Marking the touch handled and capturing the mouse keeps the matching TouchUp on this
        /// grid.
        /// </summary>
        private void Grid_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            ((Grid)sender).CaptureMouse();
        }

        /// <summary>
        /// A touch-up closes the window unless the preview handler flagged a five-finger gesture;
        /// in that case the flag is consumed and the window stays open.
        /// </summary>
        private void Grid_TouchUp(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            ((Grid)sender).ReleaseMouseCapture();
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
        /// Preview events tunnel before TouchDown and TouchUp, so the count and the flag are ready
        /// when Grid_TouchUp runs.
        /// </summary>
        private void Grid_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            figurecount += 1;
        }

        /// <summary>
        /// With one finger the count is 1, so the flag is false and the window closes. With five
        /// fingers the first lift sees 5, sets the flag and resets the count. A later lift with no
        /// new touch-down sees 0, and 0 % 5 is also 0, so the flag is set again.
        /// </summary>
        private void Grid_PreviewTouchUp(object sender, TouchEventArgs e)
        {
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

        /// <summary>
        /// Toggles graphic mode. Turning it off works in either writing mode; turning it on happens
        /// only while SinglePerson is checked. The canvas graphicMode and gridMode always move
        /// together with MainWindow.graphicModeFlag. The file is saved in every case, unchanged
        /// when nothing matched.
        /// </summary>
        private void graphicImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            string fileName = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
            xDoc.Load(fileName);

            XmlNodeList nodeList = xDoc.GetElementsByTagName("add");
            if (MainWindow.GetInstance().graphicModeFlag)
            {
                for (int i = 0; i < nodeList.Count; i++)
                {
                    XmlAttribute attr = nodeList[i].Attributes["key"];
                    if (attr.Value.Equals("graphicMode"))
                    {
                        attr = nodeList[i].Attributes["value"];
                        attr.Value = false.ToString();
                    }
                }
                MainWindow.GetInstance().graphicModeFlag = false;
                MainWindow.GetInstance().mainInkCanvas.graphicMode = false;
                MainWindow.GetInstance().mainInkCanvas.gridMode = false;
                penFrontSwitch.Source = new BitmapImage(new Uri("/img/1080P/ic_switch_off_68x36.png", UriKind.Relative));
                penFrontSwitchSlider.Margin = new Thickness(0, 0, 18, 0);
            }
            else
            {
                // IsChecked is a nullable bool; comparing it with true treats null as unchecked.
                if (SinglePerson.IsChecked == true)
                {
                    for (int i = 0; i < nodeList.Count; i++)
                    {
                        XmlAttribute attr = nodeList[i].Attributes["key"];
                        if (attr.Value.Equals("graphicMode"))
                        {
                            attr = nodeList[i].Attributes["value"];
                            attr.Value = true.ToString();
                        }
                    }
                    MainWindow.GetInstance().graphicModeFlag = true;
                    MainWindow.GetInstance().mainInkCanvas.graphicMode = true;
                    MainWindow.GetInstance().mainInkCanvas.gridMode = true;
                    penFrontSwitch.Source = new BitmapImage(new Uri("/img/1080P/ic_switch_on_68x36.png", UriKind.Relative));
                    penFrontSwitchSlider.Margin = new Thickness(0, 0, 0, 0);
                }
            }
            xDoc.Save(fileName);
        }

        /// <summary>
        /// Returns true for a zero-length file. FileInfo.Length throws for a missing file, and the
        /// only caller tests File.Exists first, which short-circuits before this call.
        /// </summary>
        private bool IsFileNull(string str)
        {
            FileInfo info = new FileInfo(str);
            if (info.Length == 0)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Imports chosen PNGs into the img folder and places them in empty custom slots. Each copy
        /// gets its name plus a ten-digit MMddHHmmss stamp and a .png extension, so repeated
        /// imports of one file get different names. Writing the files happens here on the UI
        /// thread; thumbnails are built on a worker thread; slot and config updates go back through
        /// the dispatcher.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Title = "选择文件";
            openFileDialog.InitialDirectory = System.Windows.Forms.Application.StartupPath + "\\img";
            openFileDialog.Filter = "png文件|*.png";  // Filter files by extension
            openFileDialog.FileName = string.Empty;    // Default file name
            openFileDialog.FilterIndex = 1;
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() == true)
            {
                List<string> listt = new List<string>();
                try
                {
                    if (!Directory.Exists(System.Windows.Forms.Application.StartupPath + "\\img"))
                    {
                        Directory.CreateDirectory(System.Windows.Forms.Application.StartupPath + "\\img");
                    }
                    foreach (var path in openFileDialog.FileNames)
                    {
                        string filename = System.IO.Path.GetFileNameWithoutExtension(path);
                        filename += DateTime.Now.ToString("MMddHHmmss");
                        if (File.Exists(path) && (!IsFileNull(path)))
                        {
                            FileInfo finfo = new FileInfo(path);
                            // 1024 * 1024 * 50 is 52,428,800 bytes. A larger file shows an error
                            // and returns from the method, so files already copied in this pass
                            // stay in img but are not placed in any slot.
                            if (finfo.Length > 1024 * 1024 * 50)//50M
                            {
                                MyNotification.getInstence().showErrorMessage("图片过大", this);
                                return;
                            }
                            // Above 15,728,640 bytes the image is re-encoded through
                            // FileUtils.GetPicThumbnail; smaller files are copied byte for byte,
                            // overwriting any file with the same target name.
                            if (finfo.Length > 1024 * 1024 * 15)//15M
                            {
                                FileUtils.GetPicThumbnail(path, System.Windows.Forms.Application.StartupPath + "\\img\\" + filename + ".png", 80);
                            }
                            else
                            {
                                File.Copy(path, System.Windows.Forms.Application.StartupPath + "\\img\\" + filename + ".png", true);
                            }
                            // Only files that exist and are not empty reach the list; the rest are
                            // skipped.
                            listt.Add(System.Windows.Forms.Application.StartupPath + "\\img\\" + filename + ".png");
                        }
                    }
                    GlobalConst.SAGER_REC_LOG(Convert.ToString(DateTime.Now) + "导入成功！", GlobalConst.DebugLevelType.Normal);
                }
                catch (Exception ex)
                {
                    GlobalConst.SAGER_REC_LOG(Convert.ToString(DateTime.Now) + "导入失败: " + ex.Message, GlobalConst.DebugLevelType.Normal);
                }
                // Filled on the worker thread and then read inside the Invoke callback. Invoke
                // blocks the worker until the callback finishes, so the two never touch the list
                // at the same time.
                List<TmpClass> tmpList = new List<TmpClass>();//临时存储图片
                int i = 0;
                Thread thdProcessing = new Thread(() =>
                {
                    for (int j = 0; j < listt.Count; j++)
                    {
                        string namee = listt.ElementAt(j);
                        BitmapImage bmpImg = FileUtils.getThumbnailImg80(namee);
                        tmpList.Add(new TmpClass(namee, bmpImg));
                    }
                    this.Dispatcher.Invoke(() =>
                    {
                        foreach (Grid grid in customWrapPanel.Children)
                        {
                            RadioButton rb = grid.Children[0] as RadioButton;
                            // Empty slots are filled in panel order, one image each, and i counts
                            // the images used. Images beyond the number of free slots stay in img
                            // but are not shown.
                            if (rb.Tag.ToString() == "addCustom" && i < tmpList.Count)
                            {
                                // Storing the name without extension under the slot's Name key is
                                // what the constructor reads to restore this slot on the next
                                // start.
                                rb.Tag = System.IO.Path.GetFileNameWithoutExtension(tmpList[i].name);
                                BitmapImage bmpImg = FileUtils.getThumbnailImg80(tmpList[i].name);
                                rb.Background = new ImageBrush(bmpImg);
                                try
                                {
                                    // The config is reloaded and saved for each slot, so an
                                    // assignment already saved stays saved if a later one fails.
                                    XmlDocument xDoc = new XmlDocument();
                                    xDoc.XmlResolver = null;
                                    string fileName = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
                                    xDoc.Load(fileName);

                                    XmlNodeList nodeList = xDoc.GetElementsByTagName("add");
                                    for (int j = 0; j < nodeList.Count; j++)
                                    {
                                        XmlAttribute attr = nodeList[j].Attributes["key"];
                                        if (attr.Value.Equals(rb.Name))
                                        {
                                            attr = nodeList[j].Attributes["value"];
                                            attr.Value = rb.Tag.ToString();
                                        }
                                        else if (attr.Value.Equals("BackgroundType"))
                                        {
                                            attr = nodeList[j].Attributes["value"];
                                            attr.Value = "customImage";
                                        }
                                    }
                                    xDoc.Save(fileName);
                                }
                                catch (Exception ex)
                                {
                                    GlobalConst.SAGER_REC_LOG("配置文件解析错误:" + ex.ToString(), GlobalConst.DebugLevelType.Normal);
                                }
                                i++;
                            }
                        }
                    });
                });
                thdProcessing.SetApartmentState(ApartmentState.STA);
                thdProcessing.IsBackground = true;
                thdProcessing.Start();
            }
        }

        /// <summary>
        /// Empties a custom slot. The close button's Tag holds the 1-based slot number, so Tag "2"
        /// selects customWrapPanel.Children[1]. The slot's Tag goes back to "addCustom", its
        /// background shows AddBG.png, and its config value becomes empty. The constructor then
        /// leaves the slot empty on the next start, while the image file itself stays in img.
        /// </summary>
        private void clostBtn_MouseDown(object sender, RoutedEventArgs e)
        {
            SurfaceButton btn = sender as SurfaceButton;
            Grid grid = customWrapPanel.Children[int.Parse(btn.Tag.ToString()) - 1] as Grid;
            RadioButton rb = grid.Children[0] as RadioButton;
            try
            {
                if (rb.Tag.ToString() != "addCustom")
                {
                    rb.Tag = "addCustom";
                    Bitmap bm = new Bitmap(System.Windows.Forms.Application.StartupPath + "\\img\\1080P\\AddBG.png");
                    // The placeholder is loaded through System.Drawing, encoded as PNG into memory
                    // and converted into a WPF ImageSource.
                    MemoryStream ms = new System.IO.MemoryStream();
                    bm.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    ImageBrush imgBrush = new ImageBrush();
                    ImageSourceConverter imgs = new ImageSourceConverter();
                    imgBrush.ImageSource = (ImageSource)imgs.ConvertFrom(ms);
                    // Stretch None draws the placeholder at its natural size instead of filling
                    // the button.
                    imgBrush.Stretch = Stretch.None;
                    rb.Background = imgBrush;

                    try
                    {
                        XmlDocument xDoc = new XmlDocument();
                        xDoc.XmlResolver = null;
                        string fileName = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
                        xDoc.Load(fileName);

                        XmlNodeList nodeList = xDoc.GetElementsByTagName("add");
                        for (int i = 0; i < nodeList.Count; i++)
                        {
                            XmlAttribute attr = nodeList[i].Attributes["key"];
                            if (attr.Value.Equals(rb.Name))
                            {
                                attr = nodeList[i].Attributes["value"];
                                attr.Value = "";
                            }
                        }
                        xDoc.Save(fileName);
                    }
                    catch (Exception eex)
                    {
                        GlobalConst.SAGER_REC_LOG("配置文件解析错误:" + eex.ToString(), GlobalConst.DebugLevelType.Normal);
                    }
                }
            }
            catch (Exception ee)
            {
                GlobalConst.SAGER_REC_LOG("删除自定义背景失败：" + ee.ToString(), GlobalConst.DebugLevelType.Normal);
            }
        }

        /// <summary>
        /// The click handlers run the same setters as the mouse-down handlers, so both inputs
        /// update the config and the state in the same way.
        /// </summary>
        private void SinglePerson_Click(object sender, RoutedEventArgs e)
        {
            SetSinglePersonWrite();
        }

        private void ManyPerson_Click(object sender, RoutedEventArgs e)
        {
            SetManyPersonWrite();
        }

        private void Exit_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            e.Handled = true;
            (sender as System.Windows.Controls.Image).CaptureMouse();
        }

        /// <summary>
        /// The exit image closes the window on touch-up whatever the finger count, unlike
        /// Grid_TouchUp.
        /// </summary>
        private void Exit_TouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            e.Handled = true;
            (sender as System.Windows.Controls.Image).ReleaseMouseCapture();
            CloseWindow();
        }
    }
}
