/*
 * Static helpers for a WPF album UI. They fill thumbnail Image controls on background threads,
 * convert between System.Drawing bitmaps and WPF image sources, and drive small visual effects,
 * processes and configuration lookups. Each loader starts its own background thread that builds
 * the image off the UI thread and then assigns it through UIObj.Dispatcher.Invoke. The loader
 * returns that Thread so the caller can later pass a list of them to InteruptCurrentThreadList.
 * File extensions are matched everywhere through stringInArray, which tests for a substring.
 * Exceptions are caught per item, so one bad file leaves that item unchanged and the loop goes on.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading;
using System.Collections.Generic;
using Album.customXaml;
using Album.util;
using System.Diagnostics;
using System.Configuration;
using System;
using Album.customEnum;
using Win32API;
using static Album.util.InheritClass;
using Bitmap = System.Drawing.Bitmap;
namespace Album.common
{
    public static class CommonMethods
    {
        /// <summary>
        /// For each item, builds a thumbnail from the item's own path, then sets it on the UI
        /// thread and hides the VideoPlay overlay. Dispatcher.Invoke is synchronous, so the loop
        /// index i captured by the delegate is still the current index when the UI thread reads it.
        /// </summary>
        public static Thread LoadThumbnails(UIElement UIObj, List<MyItem> Target) {
            Thread th = new Thread(delegate() { for (int i = 0; i < Target.Count; i++) { try { System.Action action = null; BitmapImage bim = FileUtils.getThumbnailImg(Target[i].getFilePath()); if (bim != null) { 
                                UIObj.Dispatcher.Invoke(action = delegate 
                                {
                                    Target[i].img.Source = bim;
                                    Target[i].VideoPlay.Visibility = Visibility.Hidden;
                                }
                                ); 
                            } 
                        } 
                        catch (Exception err) { }
                    }
                }
            );
            // SetApartmentState only works before Start. IsBackground lets the process exit while
            // the loader is still running.
            th.SetApartmentState(ApartmentState.STA);
            th.IsBackground = true;
            th.Start();
            return th;
        }
        /// <summary>
        /// Picks a thumbnail source per item. FILE_MEDIA items get a 200x160 shell thumbnail
        /// converted with BitmapToImageSource, and their VideoPlay overlay is shown. Every other
        /// file type uses FileUtils.getThumbnailImg and hides the overlay.
        /// </summary>
        public static Thread LoadThumbnailsDependsOnFileType(UIElement UIObj, List<MyItem> Target)
        {
            Thread th = new Thread(delegate() {
                for (int i = 0; i < Target.Count; i++)
                {
                    // Pauses 2 seconds before every 37th item. For example, i = 36 and i = 73 both
                    // give 36 % 37 == 36, so the pause comes after each run of 37 items.
                    if (i%37 == 36) {
                        Thread.Sleep(2000);
                    }
                    try {
                        FileType _type = Target[i].fileType;
                        if (Target[i].fileType == FileType.FILE_MEDIA)
                        {
                            System.Action _action = null;
                            Bitmap bim = WindowsThumbnailProvider.GetThumbnail(Target[i].getFilePath(), 200, 160, ThumbnailOptions.ThumbnailOnly);
                            if (bim != null)
                            {
                                UIObj.Dispatcher.Invoke(_action = delegate
                                    {
                                        Target[i].img.Source = BitmapToImageSource(bim);
                                        Target[i].VideoPlay.Visibility = Visibility.Visible;
                                    }
                                );
                            }
                        }
                        else
                        {
                            System.Action _action = null;
                            BitmapImage bim = FileUtils.getThumbnailImg(Target[i].getFilePath());
                            if (bim != null)
                            {
                                UIObj.Dispatcher.Invoke(_action = delegate
                                    {
                                        Target[i].img.Source = bim;
                                        Target[i].VideoPlay.Visibility = Visibility.Hidden;
                                    }
                                );
                            }
                        }
                    }
                    catch (Exception err) { }
                }
            }

            );
            th.SetApartmentState(ApartmentState.STA);
            th.IsBackground = true;
            th.Start();
            return th;
        }
        /// <summary>
        /// Reads two parallel lists with the same index, so TFileInfo needs at least Target.Count
        /// entries. A shorter list throws on every index past its end; the catch swallows it, and
        /// those images stay empty.
        /// </summary>
        public static Thread LoadThumbnails(UIElement UIObj, List<System.Windows.Controls.Image> Target, List<FileInfo> TFileInfo)
        {
 
           Thread th= new Thread(delegate()
                {
                    for (int i = 0; i < Target.Count; i++)
                    {
                        try
                        {
                            Action action = null;
                            BitmapImage bim = FileUtils.getThumbnailImg(TFileInfo[i].FullName);

                            if (bim != null)
                            {
                                UIObj.Dispatcher.Invoke(action = delegate
                                    {
                                        Target[i].Source = bim;
                                    });

                            }
                        }
                        catch (Exception err)
                        {
                        }



                    }
                }
            );
           // Runs as MTA, unlike the MyItem overloads above, which use STA.
           th.SetApartmentState(ApartmentState.MTA);
           th.IsBackground = true;
            th.Start();
            return th;
        }
        /// <summary>
        /// Treats every item as a video. It always uses the shell thumbnail and shows the VideoPlay
        /// overlay, whatever the file type.
        /// </summary>
        public static Thread LoadVideoThumbnails(UIElement UIObj, List<MyItem> Target) {
            Thread th = new Thread(
                delegate() {
                    foreach (MyItem t in Target) {
                        try
                        {
                            Action action = null;
                            Bitmap bim = WindowsThumbnailProvider.GetThumbnail(t.getFilePath(), 200, 160, ThumbnailOptions.ThumbnailOnly);
                            if (bim != null) {
                                UIObj.Dispatcher.Invoke(action = delegate() {
                                    t.img.Source = BitmapToImageSource(bim);
                                    t.VideoPlay.Visibility = Visibility.Visible;
                                });
                            }
                        }
                        catch (Exception err) {
                            
                        }
                    }
                }
            );
            th.SetApartmentState(ApartmentState.STA);
            th.IsBackground = true;
            th.Start();
            return th;
        }
        /// <summary>
        /// Each item's path is treated as a folder. FileUtils.MygetLastCreatedFile picks its newest
        /// picture, and that file's thumbnail becomes the item's image.
        /// </summary>
        public static Thread MyLoadLastPicToBeThumbnail(UIElement UIObj, List<MyItem> Target) {
                Thread th = new Thread(delegate()
                {
                    foreach (MyItem t in Target)
                    {
                        try 
                        {
                            Action action = null;
                            BitmapImage bim = FileUtils.getThumbnailImg(FileUtils.MygetLastCreatedFile(t.getFilePath(), FileType.FILE_PIC));
                            if (bim != null)
                            {
                                UIObj.Dispatcher.Invoke(action = delegate
                                {
                                    t.img.Source = bim;
                                });
                            }
                        }
                        catch (Exception err)
                        {

                        }
                    }
                }
                );
                th.SetApartmentState(ApartmentState.MTA); 
                th.IsBackground = true;
                th.Start();
                return th;
        }
        /// <summary>
        /// Shows the newest image or video found anywhere under each item's folder as that item's
        /// cover. VideoPlay visibility is left untouched here.
        /// </summary>
        public static Thread MyLoadLastMediaToBeThumbnail(UIElement UIObj, List<MyItem> Target) {
            Thread th = new Thread(delegate() {
                foreach (MyItem t in Target)
                {
                    try
                    {
                        // The combined extension list lets the newest file of either kind win. If
                        // no file matches, fInfo is null and the item keeps its current image.
                        FileInfo fInfo = FileUtils.MygetLastCreatedFile(t.getFilePath(), Enumerable.ToArray(GlobalConst.imgType.Concat(GlobalConst.videoType)));
                        if (fInfo != null)
                        {
                            // Video extensions are checked first, so an extension that matches
                            // both lists takes the shell-thumbnail path.
                            if (stringInArray(fInfo.Extension, GlobalConst.videoType))
                            {
                                Action action = null;
                                Bitmap bim = WindowsThumbnailProvider.GetThumbnail(fInfo.FullName, 200, 160, ThumbnailOptions.ThumbnailOnly);
                                if (bim != null)
                                {
                                    UIObj.Dispatcher.Invoke(action = delegate
                                    {
                                        t.img.Source = BitmapToImageSource(bim);
                                    });
                                }
                            }
                            else if (stringInArray(fInfo.Extension, GlobalConst.imgType))
                            {
                                Action action = null;
                                BitmapImage bim = FileUtils.getThumbnailImg(fInfo.FullName);
                                if (bim != null)
                                {
                                    UIObj.Dispatcher.Invoke(action = delegate
                                    {
                                        t.img.Source = bim;
                                    });
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            );
            th.SetApartmentState(ApartmentState.MTA); 
            th.IsBackground = true;
            th.Start();
            return th;
        }
        /// <summary>
        /// Lists every file under path, including subfolders, and keeps names that contain any of
        /// the given extensions. It sorts them by CreationTime, newest first, and returns the
        /// first. With no match the result is null. Any exception while listing, such as a missing
        /// folder or a denied subfolder, also returns null.
        /// </summary>
        public static FileInfo MygetLastCreatedFile(string path, string[] Extentions) {
            FileInfo RtnItem = null;
            try {
                FileInfo[] fileinfo = new DirectoryInfo(path).GetFiles("*",SearchOption.AllDirectories);

                // Matching uses stringInArray on the whole name, which is a substring test. With
                // {".jpg"}, both "a.jpg" and "a.jpg.bak" pass.
                List<FileInfo> filist =  Enumerable.ToList(Enumerable.OrderByDescending(Enumerable.Where(fileinfo, x => stringInArray(x.Name, Extentions)), x => x.CreationTime));
                if (filist.Count > 0)
                    RtnItem = Enumerable.First(filist);
            }
            catch {
                return null;
            }
            return RtnItem;
        }
        /// <summary>
        /// Aborts each non-null thread and overwrites its slot with null in place. The caller's
        /// list keeps its length, and stopped entries are skipped on later calls.
        /// </summary>
        public static void InteruptCurrentThreadList(List<Thread> List_Threads)
        {
            for (int i = 0; i < List_Threads.Count; i++)
            {
                try
                {
                    // If Abort throws, the catch moves on and that slot is not cleared.
                    if (List_Threads[i] != null)
                    {
                        List_Threads[i].Abort();
                        List_Threads[i] = null;
                        continue;
                    }
                }
                catch (Exception err)
                {
                    continue;
                }
            }
            return;
        }
        //判斷傳入字串是否存在陣列裡
        public static bool stringInArray(string str, string[] StringArray)
        {
            // Returns on the first element that str contains. An empty array gives false. An empty
            // string in the array matches any str. Contains is ordinal and case-sensitive, so
            // ".JPG" against {".jpg"} gives false.
            foreach (string s in StringArray)
            {
                if (str.Contains(s))
                    return true;
            }
            return false;
        }
        //轉換BitMap to ImageSource
        public static ImageSource BitmapToImageSource(Bitmap bitmap)
        {
            // Saves the GDI+ bitmap as BMP into memory and decodes it as a WPF BitmapImage. The
            // loaders in this class call it inside Dispatcher.Invoke, so the image is created on
            // the UI thread that displays it.
            MemoryStream ms = new MemoryStream();
            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            // GetBuffer returns the stream's whole internal array, which can be longer than the
            // written BMP data.
            byte[] bytes = ms.GetBuffer();
            ms.Close();
            System.Windows.Media.Imaging.BitmapImage Image = new System.Windows.Media.Imaging.BitmapImage();
            Image.BeginInit();
            Image.StreamSource = new MemoryStream(bytes);
            Image.EndInit();
            return Image;
        }
        /// <summary>
        /// Unlike BitmapToImageSource, the result is frozen and does not depend on the stream. It
        /// can therefore be created on one thread and used on another.
        /// </summary>
        public static BitmapImage BitmapToBitmapImage(Bitmap bitmap) 
        {
            BitmapImage ImageSource = new BitmapImage();
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                // Rewinds so the decoder reads from the start of the BMP just written.
                ms.Position = 0;
                ImageSource.BeginInit();
                ImageSource.StreamSource = ms;
                // OnLoad makes EndInit decode the data at once, so the using block may dispose the
                // stream afterwards.
                ImageSource.CacheOption = BitmapCacheOption.OnLoad;
                ImageSource.EndInit();
                ImageSource.Freeze();
            }
            return ImageSource;
        }
        /// <summary>
        /// Decodes encoded image bytes into a frozen BitmapImage. Null, empty or undecodable input
        /// makes it return null instead of throwing.
        /// </summary>
        public static BitmapImage BitmapArrayToBitmapImage(byte[] BinaryBitmap)
        {
            try
            {
                BitmapImage ImageSource = new BitmapImage();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(BinaryBitmap, 0, BinaryBitmap.Length);
                    ms.Position = 0;
                    ImageSource.BeginInit();
                    ImageSource.StreamSource = ms;
                    ImageSource.CacheOption = BitmapCacheOption.OnLoad;
                    ImageSource.EndInit();
                    ImageSource.Freeze();
                }
                return ImageSource;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Dims an element to 30% opacity and disables it; SetEnable below restores both.
        /// </summary>
        public static void SetDisable(this FrameworkElement fe) {
            fe.Opacity = 0.3;
            fe.IsEnabled = false;
        }
        public static void SetEnable(this FrameworkElement fe) {
            fe.Opacity = 1;
            fe.IsEnabled = true;
        }
        /// <summary>
        /// Replaces MainBoard's RenderTransform with a single rotation. The angle is absolute
        /// rather than added to the last one, and the pivot is the element's top-left corner
        /// because no center is given.
        /// </summary>
        public static void MyItem_Rotate(MyItem im,double Angel)
        {
            RotateTransform rt = new RotateTransform(Angel);
            TransformGroup tg = new TransformGroup();
            tg.Children.Add(rt);
            im.MainBoard.RenderTransform = tg;
        }
        /// <summary>
        /// Same as MyItem_Rotate, but for any element.
        /// </summary>
        public static void ElementRotate(FrameworkElement fe, double Angel)
        {
            RotateTransform rt = new RotateTransform(Angel);
            TransformGroup tg = new TransformGroup();
            tg.Children.Add(rt);
            fe.RenderTransform = tg;
        }
        /*
         *設定Storyboard給圖片使用，透過Keyframe將圖片按下前及放掉前圖片切換
         **/
        public static void SetStoryboard(System.Windows.Controls.Image img, ObjectAnimationUsingKeyFrames KeyFramesAnimation, string PressImg_AbsolutePath, string ReleaseImg_AbsolutePath, FrameworkElement Container)
        {
            // Builds a two-frame press effect in the caller's KeyFramesAnimation. The press image
            // shows at 0 s and the release image at 0.1 s. Frames are appended, so reusing the
            // same animation object across calls adds frames each time.
            try
            {
                Storyboard myStoryboard = new Storyboard();
                KeyFramesAnimation.Duration = TimeSpan.FromSeconds(0.1);
                //物件圖片1
                BitmapImage myBitmapImage1 = new BitmapImage();
                myBitmapImage1.BeginInit();
                myBitmapImage1.CacheOption = BitmapCacheOption.OnLoad;
                myBitmapImage1.UriSource = new Uri("pack://application:,,," + PressImg_AbsolutePath, UriKind.Absolute);
                myBitmapImage1.EndInit();
                //物件圖片2
                BitmapImage myBitmapImage2 = new BitmapImage();
                myBitmapImage2.BeginInit();
                myBitmapImage2.CacheOption = BitmapCacheOption.OnLoad;
                myBitmapImage2.UriSource = new Uri("pack://application:,,," + ReleaseImg_AbsolutePath, UriKind.Absolute);
                myBitmapImage2.EndInit();
                //一開始顯示圖片1
                DiscreteObjectKeyFrame Key1 = new DiscreteObjectKeyFrame(myBitmapImage1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)));
                //0.1秒後顯示圖片2
                DiscreteObjectKeyFrame Key2 = new DiscreteObjectKeyFrame(myBitmapImage2, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(.1)));
                KeyFramesAnimation.KeyFrames.Add(Key1);
                KeyFramesAnimation.KeyFrames.Add(Key2);
                myStoryboard.Children.Add(KeyFramesAnimation);
                //目標和目標屬性
                Storyboard.SetTargetName(KeyFramesAnimation, img.Name);
                Storyboard.SetTargetProperty(KeyFramesAnimation, new PropertyPath (Image.SourceProperty));
                //自動關閉動畫Stop
                myStoryboard.FillBehavior = FillBehavior.Stop;
                myStoryboard.Begin(Container);
            }
            catch (Exception err)
            {
                throw err;
            }

        }
        /// <summary>
        /// Spins the image forever about its center. A 2 second turn at SpeedRatio 2 makes one full
        /// turn per second.
        /// </summary>
        public static void SetStoryboard_Rotate(System.Windows.Controls.Image img, FrameworkElement Container)
        {

            Storyboard myStoryboard = new Storyboard();
            DoubleAnimation myDoubleAnimation = new DoubleAnimation();
            // The center uses img.Width and img.Height, so both must be set explicitly; unset
            // sizes give NaN. Any RenderTransform already on img is replaced.
            RotateTransform rt = new RotateTransform(0, img.Width / 2, img.Height / 2);
            img.RenderTransform = rt;
            myStoryboard.RepeatBehavior = RepeatBehavior.Forever;
            myStoryboard.SpeedRatio = 2;
            myDoubleAnimation.From = 0;
            myDoubleAnimation.To = 360;
            myDoubleAnimation.Duration = new Duration(new TimeSpan(0, 0, 2));
            Storyboard.SetTarget(myDoubleAnimation, img);
            // The path reaches RenderTransform.Angle and only resolves because RenderTransform is
            // the RotateTransform assigned above.
            Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("RenderTransform.Angle"));
            myStoryboard.Children.Add(myDoubleAnimation);
            myStoryboard.Begin(Container);
        }
        /// <summary>
        /// Maps an extension to Photo or Video, checking the image list first. An empty extension
        /// or one in neither list gives Null.
        /// </summary>
        public static FrameWorkType getMediaType(FileInfo Finfo)
        {
            string FileExtension = Finfo.Extension;
            if (FileExtension != "")
            {
                if (stringInArray(FileExtension, GlobalConst.imgType))
                {
                    return FrameWorkType.Photo;
                }
                else if (stringInArray(FileExtension, GlobalConst.videoType))
                {
                    return FrameWorkType.Video;
                }


            }
            return FrameWorkType.Null;
        }
        /// <summary>
        /// Truncates names longer than 6 characters to 6 plus "...". For example, "Holiday2020"
        /// becomes "Holida...". A CRLF and the date in the current culture's short format follow.
        /// </summary>
        public static string SetShowFormat(string Name, DateTime CreateDate) {
            string ret = "";
            if (Name.Length > 6)
            {
                Name = Name.Substring(0, 6) + "...";
            }
            ret = Name + "\r\n" + CreateDate.ToShortDateString();
            return ret;
        }
        /// <summary>
        /// Compares trimmed, lowercased process names and kills every match. ProcessName has no
        /// ".exe", so "TabTip" matches TabTip.exe. Errors from Kill reach the caller.
        /// </summary>
        public static void killProcess(string PN)
        {
            Process[] temp = Process.GetProcesses();
            for (int j = 0; j < temp.Length; j++)
            {
                if (temp[j].ProcessName.ToString().ToLower().Trim() == PN.ToLower().Trim())
                {
                    temp[j].Kill();
                }
            }
        }
        /// <summary>
        /// Starts the touch keyboard from its fixed install path, only if the file exists. Failures
        /// are ignored.
        /// </summary>
        public static void ShowInputPanel()
        {
            try
            {
                string str = "C:\\Program Files\\Common Files\\microsoft shared\\ink\\TabTip.exe";
                if (File.Exists(str))
                    System.Diagnostics.Process.Start(str);
            }
            catch (Exception ex)
            {
            }
        }

        public static void HideInputPanel()
        {
            try
            {
                // Ends the touch keyboard by process name. The catch stops errors from Kill
                // escaping.
                killProcess("TabTip");
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Encodes the WPF source as BMP and reads it back into GDI+. The copy into a second Bitmap
        /// is needed because a GDI+ Bitmap made from a stream relies on that stream, and the using
        /// block disposes it.
        /// </summary>
        public static System.Drawing.Bitmap BitmapFromSource(BitmapSource bitmapsource)
        {
            
            System.Drawing.Bitmap bitmap;
            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapsource));
                enc.Save(outStream);
                using (System.Drawing.Bitmap source = new System.Drawing.Bitmap(outStream))
                    bitmap = new System.Drawing.Bitmap(source);
            }
            return bitmap;
        }
        /// <summary>
        /// Decodes any GDI+-readable bytes and copies the result. The returned bitmap therefore
        /// does not rely on ms, which is closed afterwards.
        /// </summary>
        public static System.Drawing.Bitmap ByteArrayToBitmap(byte[] data)
        {
            MemoryStream ms = new MemoryStream(data);
            System.Drawing.Bitmap img;
            using (System.Drawing.Image src = System.Drawing.Image.FromStream(ms))
                img = new System.Drawing.Bitmap(src);
            ms.Close();
            return img;
        }
        /// <summary>
        /// Searches only the direct logical children of RadioFatherElement, not nested panels. It
        /// returns the first checked RadioButton in GroupName, or null if there is none. The cast
        /// throws if that button is not a T.
        /// </summary>
        public static T GetCheckRadioButton<T>(string GroupName, FrameworkElement RadioFatherElement) where T : RadioButton
        {

            IEnumerable controlCollection = LogicalTreeHelper.GetChildren(RadioFatherElement);


            foreach (var p in controlCollection)
            {
                if (p is RadioButton)
                {
                    if (((RadioButton)p).GroupName == GroupName && ((RadioButton)p).IsChecked == true)
                    {

                        return (T)p;
                    }

                }

            }
            return default(T);
        }
        /// <summary>
        /// For a MyList&lt;MyItem&gt;, the first element's type stands for the whole list. An empty
        /// list, or any other argument type, gives None.
        /// </summary>
        public static FileType getFileType<T>(T items)
        { 
            if(items is MyList<MyItem>)
            {
                MyList<MyItem> targetObj = items as MyList<MyItem>;
                if (targetObj.Count > 0)
                    return targetObj[0].fileType;
            }
            else if (items is MyItem)
            {
                return (items as MyItem).fileType;
            }
            return FileType.None;
        }
        /// <summary>
        /// Shows the press image for 0.1 s; FillBehavior.Stop then restores the previous Source.
        /// Completed is forwarded when it is not null. The method returns true even when an error
        /// was logged, so the result carries no failure signal.
        /// </summary>
        public static bool SetStoryboard(System.Windows.Controls.Image img, string PressImg_AbsolutePath, FrameworkElement Container, EventHandler Completed = null)
        {
            try
            {
                ObjectAnimationUsingKeyFrames KeyFramesAnimation = new ObjectAnimationUsingKeyFrames();
                Storyboard myStoryboard = new Storyboard();
                myStoryboard.Completed += delegate(object o, EventArgs e) { if (Completed is EventHandler) Completed(o, e); };
                KeyFramesAnimation.Duration = TimeSpan.FromSeconds(0.1);
                //物件圖片1
                BitmapImage myBitmapImage1 = new BitmapImage();
                myBitmapImage1.BeginInit();
                myBitmapImage1.CacheOption = BitmapCacheOption.OnLoad;
                myBitmapImage1.UriSource = new Uri("pack://application:,,," + PressImg_AbsolutePath, UriKind.Absolute);
                myBitmapImage1.EndInit();
                //一開始顯示圖片1
                DiscreteObjectKeyFrame Key1 = new DiscreteObjectKeyFrame(myBitmapImage1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)));
                KeyFramesAnimation.KeyFrames.Add(Key1);
                myStoryboard.Children.Add(KeyFramesAnimation);
                //目標和目標屬性
                Storyboard.SetTargetName(KeyFramesAnimation, img.Name);
                Storyboard.SetTargetProperty(KeyFramesAnimation, new PropertyPath(Image.SourceProperty));
                //自動關閉動畫Stop
                myStoryboard.FillBehavior = FillBehavior.Stop;
                myStoryboard.Begin(Container);
            }
            catch (Exception err)
            {
                LogHelper.WriteLog(err.Message);
                return true;
            }
            return true;
        }
        //
        //若要從特定 配置檔 擷取任意鍵值，請使用 OpenMappedExeConfiguration method。
        //
        public static string GetAppSettings(string Key)
        {
            // Reads a key from the config file beside the startup path. A missing file or key
            // throws inside the try and gives "", just as an empty value does.
            try
            {
                ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                fileMap.ExeConfigFilename = System.Windows.Forms.Application.StartupPath + "\\QuareFen.exe.config";
                System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                AppSettingsSection appSection = (AppSettingsSection)config.AppSettings;
                return appSection.Settings[Key].Value;
            }
            catch
            {
                return "";
            }
        }
        //add check code algorithm "Xor"
        public static string CalcXOR(string str)
        {
            try
            {
                string[] checkByte = new string[10];
                checkByte = str.Split(' ');                                         //將每個byte分割
                // Takes space-separated hex bytes and XORs them all together. For "01 02 03":
                // 01^02 = 03, then 03^03 = 00, giving "00". A token that is not hex makes the
                // catch return null.
                byte Ans = (byte)Convert.ToInt32(checkByte[0], 16);                 //設置XOR初始值=checkByte[0]
                for (int j = 1; j < checkByte.Count(); j++)
                {
                    Ans = (byte)(Ans ^ (byte)Convert.ToInt32(checkByte[j], 16));    //從checkByte[1]開始做XOR計算
                }
                // X2 always gives two uppercase hex digits, such as 0x0A becoming "0A".
                string CheckResult = Ans.ToString("X2").ToUpper();                  //回傳string為兩位數
                return CheckResult;
            }
            catch
            {
                return null;
            }
        }
        ///
        /// 启动外部程序，通过带参数的 DOS 命令行
        /// cmd: 命令行（包括路径和参数）
        /// port：端口号
        public static void SendCMDMsg(string cmd, int port)
        {
            // Starts the serial-port helper executable in a hidden window, passing the command and
            // port as two quoted arguments. Start failures are logged, not thrown.
            try
            {
                // 新建启动进程所需的进程对象
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.UseShellExecute = true;                 // 是否指定操作系统外壳进程启动程序
                psi.WindowStyle = ProcessWindowStyle.Hidden;// 不显示程序窗口
                // 所启动程序的路径/名称
                psi.FileName = System.IO.Path.Combine(GlobalConst.SerialPortPath +System.IO.Path.DirectorySeparatorChar + GlobalConst.SerialPortName + ".exe");
                // 设置进程运行参数，这里为所要运行的外部程序所在的文件目录
                psi.WorkingDirectory = System.IO.Path.Combine(GlobalConst.SerialPortPath, GlobalConst.SerialPortName);
                // 所启动程序需要的参数参数加引号和不加引号的区别大着呢，不信你试试……
                string cmdArg = '\"' + (cmd == null ? cmd : cmd.Replace("\"", "\\\"")) + '\"'; // DOS 命令行（这里的引号是为了转义）
                String PortArg = "\"" + port + "\"";
                // Inner quotes in cmd are escaped. For example, cmd A "B" with port 3 gives "A
                // \"B\"" "3". A null cmd becomes an empty quoted argument "".
                psi.Arguments = cmdArg + " " + PortArg;

                // 创建进程
                Process p = new Process();
                // 启动进程
                p = Process.Start(psi);
            }
            catch (Exception err)
            {
                LogHelper.WriteLog(err.Message);
            }

        }

        


    }
}
