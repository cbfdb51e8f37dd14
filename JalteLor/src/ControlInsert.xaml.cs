/*
 * Inserts outside content into the whiteboard from a menu of three grids. Picked image files go
 * straight onto the current page. A picked PDF is rendered page by page to PNG files on a worker
 * thread, and each page is then added on the UI thread. A picked PPT file is opened in the program
 * registered as powerpnt.exe while the main window is minimised. The thread field is shared
 * between PDFToImgs, which starts it, and pdf_Tick, which polls it every three seconds and closes
 * the progress toast once it ends.
 */
using Common;
using ZalvaLor;
using JalteLor.CustomEnum;
using JalteLor.ToastXaml;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace JalteLor
{
    /// <summary>
    /// ControlInsert.xaml 的交互逻辑
    /// </summary>
    public partial class ControlInsert : UserControl
    {
        public ControlInsert()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every path is checked before the board is touched, so one missing file rejects the whole
        /// batch with an error. The limit counts the images already on the current page plus the
        /// new ones: 8 present and 3 picked gives 11 and is refused, while 7 and 3 gives 10 and is
        /// allowed. The mode is set to SELECT and MOVE before AddImg, and the bottom toolbar's
        /// selectImgBg control is made visible afterwards.
        /// </summary>
        private void addImage(List<string> imgPath)
        {
            foreach (string path in imgPath)
            {
                if (!File.Exists(path))
                {
                    MyNotification.getInstence().showErrorMessage("文件不存在", MainWindow.GetInstance());
                    return;
                }
            }

            int bg_w = -1;
            int bg_h = -1;
            int im_w = 0;
            int im_h = 0;

            if (MainWindow.GetInstance().mainInkCanvas.currPathGrid.imgList.Count + imgPath.Count > 10)
            {
                MyNotification.getInstence().showErrorMessage("最多添加十张图片", MainWindow.GetInstance());
                return;
            }
            MainWindow.GetInstance().tempCim = CurrentInkMode.SELECT;
            MainWindow.GetInstance().ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.MOVE);
            MainWindow.GetInstance().mainInkCanvas.AddImg(imgPath, bg_w, bg_h, im_w, im_h, null, null);
            MainWindow.GetInstance().WB_Bottom_Tool.selectImgBg.Visibility = Visibility.Visible;
            MainWindow.GetInstance().WB_Bottom_Tool.ChangeThickness();
        }

        /// <summary>
        /// Chooses the action by the Name of the Grid that raised the event: addpic, addpdf or
        /// addppt. Cancelling any file dialog returns before e.Handled is set. So only a completed
        /// pick, or a Grid with another name, marks the event handled.
        /// </summary>
        private void AddFigure_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MainWindow.GetInstance().CloseAllSecondMenu();

            string[] allfile;
            List<string> strlist = new List<string>();

            Grid grid = sender as Grid;
            if (grid.Name.Equals("addpic"))
            {
                OpenFileDialog file = new OpenFileDialog();
                file.Title = "选择文件";
                // One filter entry covers png, jpg, jpeg and bmp. Multiselect sends several images
                // to addImage in one call, where they share the ten-image limit.
                file.Filter = "png文件|*.png;*.jpg;*.jpeg;*.bmp";
                file.Multiselect = true;
                file.FilterIndex = 1;
                if (file.ShowDialog() == true)
                {
                    allfile = file.FileNames;
                    foreach (string item in allfile)
                    {
                        strlist.Add(item);
                    }
                    addImage(strlist);
                }
                else
                {
                    return;
                }
            }
            else if (grid.Name.Equals("addpdf"))
            {
                OpenFileDialog file = new OpenFileDialog();
                file.Title = "选择文件";
                file.Filter = "pdf文件|*.pdf";
                file.Multiselect = false;
                file.FileName = string.Empty;
                file.FilterIndex = 1;
                if (file.ShowDialog() == true)
                {
                    importPdfPath = file.FileName;
                    importFileDir = Path.GetDirectoryName(importPdfPath);
                    importPdfName = Path.GetFileNameWithoutExtension(importPdfPath);
                }
                else
                {
                    return;
                }

                // Pages go to a folder named after the PDF, beside it: C:\docs\report.pdf gives
                // C:\docs\report\ holding Page-1.png, Page-2.png and so on. The toast shown here
                // is closed by pdf_Tick.
                importSaveDir = importFileDir + "\\" + importPdfName + "\\";
                MessageToast.GetInstance().lb_name.Content = "正在导入PDF文件...";
                MessageToast.GetInstance().Show();

                PDFToImgs(importSaveDir, importPdfPath);
            }
            else if (grid.Name.Equals("addppt"))
            {
                OpenFileDialog file = new OpenFileDialog();
                file.Title = "选择文件";
                file.Filter = "ppt文件|*.ppt;*.pptx";
                file.Multiselect = false;
                file.FileName = string.Empty;
                file.FilterIndex = 1;
                if (file.ShowDialog() == true)
                {
                    pptPath = file.FileName;
                }
                else
                {
                    return;
                }

                try
                {
                    Process process = new Process();
                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.UseShellExecute = true;
                    psi.WindowStyle = ProcessWindowStyle.Maximized;
                    string filePath = string.Empty;                  
                    // filePath is joined to powerpnt.exe by plain concatenation, so the registry
                    // Path value must end in a separator to match. If no install or no exe is
                    // found, an error is shown and FileName stays unset, so the File.Exists check
                    // below skips the launch.
                    if (OfficeIsInstall(out filePath))
                    {
                        if (File.Exists(filePath + "powerpnt.exe"))
                        {
                            psi.FileName = Path.Combine(filePath + "powerpnt.exe");
                            psi.WorkingDirectory = Path.Combine(filePath, "powerpnt");
                        }
                        else
                        {
                            MyNotification.getInstence().showErrorMessage("找不到powerpnt.exe，请重新安装office软件", MainWindow.GetInstance());
                        }
                    }
                    else
                    {
                        MyNotification.getInstence().showErrorMessage("请先安装office软件", MainWindow.GetInstance());
                    }

                    // Quoting keeps a path with spaces as one argument.
                    psi.Arguments = "\"" + pptPath + "\"";
                    if (File.Exists(psi.FileName))
                    {
                        process = new Process();
                        process = Process.Start(psi);
                        MainWindow.GetInstance().WindowState = System.Windows.WindowState.Minimized;
                        ControlDesk.GetInstance().Show();
                        ControlDesk.GetInstance().ShowDesktopNote();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure here, including the registry lookup, is only logged.
                    LogHelper.Error("打开PPT失败：" + ex.ToString());
                }
            }

            e.Handled = true;
        }

        private string importPdfPath = "";
        private string importFileDir = "";
        private string importPdfName = "";
        private string importSaveDir = "";
        private string pptPath = "";

        /// <summary>
        /// Rendering runs on a separate STA background thread, so the UI thread is not blocked, and
        /// the thread does not keep the process alive on exit. Each page i is saved as
        /// Page-(i+1).png and disposed before the next one. The whole list reaches addPdfImage only
        /// after every page is written. An exception from loading or saving is logged and ends the
        /// worker, which pdf_Tick then sees as finished.
        /// </summary>
        public void PDFToImgs(string importSaveDir, string importPdfPath)
        {
            thread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    if (!Directory.Exists(importSaveDir))
                    {
                        Directory.CreateDirectory(importSaveDir);
                    }
                    Spire.Pdf.PdfDocument doc = new Spire.Pdf.PdfDocument();
                    doc.LoadFromFile(importPdfPath);
                    List<string> strlist = new List<string>();
                    for (int i = 0; i < doc.Pages.Count; i++)
                    {
                        System.Drawing.Image image = doc.SaveAsImage(i);
                        string fileName = string.Format("Page-{0}.png", (i + 1));
                        image.Save(importSaveDir + fileName, System.Drawing.Imaging.ImageFormat.Png);
                        image.Dispose();
                        Thread.Sleep(20);

                        strlist.Add(importSaveDir + fileName);
                    }
                    addPdfImage(strlist);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("PDF转图片异常：" + ex.ToString());
                }
            }));
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();

            DispatcherTimer pdftimer = new DispatcherTimer();
            pdftimer.Interval = TimeSpan.FromSeconds(3);
            pdftimer.Tick += new EventHandler(pdf_Tick);
            pdftimer.Start();
        }

        /// <summary>
        /// While the shared thread is alive, the tick does nothing. Once it ends, the timer that
        /// raised the tick is stopped, the toast is closed, and its static _instance is reset to
        /// null.
        /// </summary>
        private void pdf_Tick(object sender, EventArgs e)
        {
            if (!thread.IsAlive)
            {
                DispatcherTimer timer = sender as DispatcherTimer;
                timer.Stop();
                if (MessageToast.GetInstance() != null)
                {
                    MessageToast.GetInstance().Close();
                    MessageToast._instance = null;
                }
            }
        }

        /// <summary>
        /// Set by PDFToImgs and read by pdf_Tick; a second import replaces it.
        /// </summary>
        private Thread thread = null;

        /// <summary>
        /// Called from the worker thread, so each page is marshalled with Dispatcher.Invoke, which
        /// waits for the UI work before the loop goes on. A missing file shows an error, but the
        /// return leaves only that page's delegate, so later pages are still added. When the
        /// current grid already has children, page_add_MouseDown runs before the image is added.
        /// </summary>
        private void addPdfImage(List<string> imgPath)
        {
            foreach (string path in imgPath)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    List<string> pngImagelist = new List<string>();
                    if (!File.Exists(path))
                    {
                        MyNotification.getInstence().showErrorMessage("文件不存在", MainWindow.GetInstance());
                        return;
                    }

                    if (MainWindow.GetInstance().mainInkCanvas.currPathGrid.Children.Count != 0)
                    {
                        MainWindow.GetInstance().WB_Bottom_Tool.page_add_MouseDown(null, null);
                    }
                    int bg_w = -1;
                    int bg_h = -1;
                    int im_w = 0;
                    int im_h = 0;
                    pngImagelist.Add(path);

                    MainWindow.GetInstance().mainInkCanvas.AddImg(pngImagelist, bg_w, bg_h, im_w, im_h, null, null);
                    MainWindow.GetInstance().tempCim = CurrentInkMode.SELECT;
                    MainWindow.GetInstance().ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.MOVE);
                }));

                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Reads the App Paths entry for powerpnt.exe under HKEY_LOCAL_MACHINE, first in the 32-bit
        /// registry view and then in the 64-bit view. It returns true with the Path value from the
        /// first view where both the key and the value exist. Otherwise it returns false with an
        /// empty filePath.
        /// </summary>
        private static bool OfficeIsInstall(out string filePath)
        {
            filePath = "";
            RegistryKey root = null;
            RegistryKey soft = null;
            root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            soft = root.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\powerpnt.exe", false);
            if (soft != null && soft.GetValue("Path") != null)
            {
                filePath = soft.GetValue("Path").ToString();
                return true;
            }
            else
            {
                root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                soft = root.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\powerpnt.exe", false);
                if (soft != null && soft.GetValue("Path") != null)
                {
                    filePath = soft.GetValue("Path").ToString();
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
