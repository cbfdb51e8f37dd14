/*
 * Dialog that either creates an album folder under a parent path or renames an existing one,
 * depending on the changeFlg given to init. While the user types, textBox_TextChanged undoes
 * forbidden characters, a leading dot and input past the length limit. sure_Click then checks the
 * name and a yyyy-MM-dd date, creates or moves the directory, closes the window and reports the
 * new path through newFileFinish or renameFileFinish. Validation and IO failures go to errorBack
 * as messages. These events are called without a null check, so the caller attaches them before
 * showing the dialog.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO;
using System.Globalization;
using Album.util;
namespace Album.customXaml
{
    /// <summary>
    /// NewFolderDialog.xaml 的交互逻辑
    /// </summary>
    public partial class NewFolderDialog : Window
    {
        public delegate void ERRORBACK(String msg);
        public event ERRORBACK errorBack;

        public delegate void NEWFILEFINISH(String tempFile);
        //新建文件完成后触发
        public event NEWFILEFINISH newFileFinish;

        public delegate void RENAMEFILEFINISH(String tempFile);
        //重命名完成后触发
        public event RENAMEFILEFINISH renameFileFinish;

        private String defaultName;
        private String defaultTime;

        private String path;
         /// <summary>
         /// textBox_TextChanged strips these characters as soon as any of them appears, and quotes
         /// the whole set in its warning.
         /// </summary>
         private String special="\\/:/*?<>|\"";
         private bool isFirst = true;
         /// <summary>
         /// When true, defaultName is the current folder name, and confirming moves that folder
         /// instead of creating a new one.
         /// </summary>
         private bool changeFlg = false;

        public NewFolderDialog()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 
        ///新建相册
        ///     
        ///建立文件夹时的弹出框。
        ///
        /// 
        ///param:path 文件夹路径。
        ///param:defaultName 默认名称。
        ///param:defaultTime 默认时间。
        /// </summary>
        /// <param name="path"></param>
        /// <param name="defaultName"></param>
        /// <param name="defaultTime"></param>
        public NewFolderDialog(String path, String defaultName, String defaultTime)
        {
            init(path, defaultName, defaultTime, false);

        }
        public NewFolderDialog(String path, String defaultName, String defaultTime,bool changeFlg)
        {
            init(path, defaultName, defaultTime, changeFlg);
        }
 
        /// <summary>
        /// Shared by both constructors. path is joined to the name by plain concatenation, so it
        /// must already end with a directory separator.
        /// </summary>
        public void init(String path, String defaultName, String defaultTime, bool changeFlg)
        {
            this.InitializeComponent();
            this.defaultName = defaultName;
            this.defaultTime = defaultTime;
            this.path = path;
            this.changeFlg = changeFlg;
            this.textBox.Text = defaultName;
            this.txtTime.Text = defaultTime;
            // Focus the box and scroll to the end, then select everything, so typing replaces the
            // suggested name at once.
            textBox.Focus();
          textBox.Select(textBox.Text.Length, 0);
           textBox.ScrollToEnd();
           textBox.SelectAll();
           textBox.MaxLength = 200;
           // Reset after the default text is written, so the limit warning is skipped only for the
           // next edit.
           this.isFirst = true; 
        }

        //单击确定按钮。
        private void sure_Click(object sender, RoutedEventArgs e)
        {
            String content = textBox.Text;
            String dateTime = this.txtTime.Text;

            String tempFile = path +content.Trim();
            String oldName = path + this.defaultName.Trim();

            // Renaming to the unchanged name closes the window without raising any event.
            if (changeFlg&&tempFile.Equals(oldName))
            {
                this.Close();
                return;
            }
            //如果为空，提示不能为空。
            if (content == null || content.Trim().Length == 0)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Input, (Action)(() => { errorBack("请输入相册名"); }));
                return;
            }
            else if (dateTime == null || dateTime.Trim().Length == 0)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Input, (Action)(() => { errorBack("请输入时间"); }));
                return;
            }

            try
            {
                // This call only validates the date and its result is discarded. A month or day
                // without a leading zero fails here.
                DateTime.ParseExact(dateTime, "yyyy-MM-dd", CultureInfo.CurrentCulture);
            }
            catch
            {
                this.Dispatcher.Invoke(DispatcherPriority.Input, (Action)(() => { errorBack("时间格式不正确"); }));
                return;
            }
            //如果名称过长，提示用户
            if (tempFile.Length > 200)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Input, (Action)(() => { errorBack("相册名过长"); }));
                return;
            }            
            // Rename mode never takes this branch. In create mode, an existing folder falls
            // through to the "already exists" message.
            if (!Directory.Exists(tempFile) && !changeFlg)
            {
                //创建文件夹。
                try
                {
                    DirectoryInfo dir = Directory.CreateDirectory(tempFile);
                    try
                    {
                        // Combines the chosen day with the current clock time. If this fails, the
                        // folder stays, the error is only logged, and success is still reported.
                        dir.CreationTime = Convert.ToDateTime(dateTime + " " + DateTime.Now.ToShortTimeString());
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog(ex.ToString());
                    }
                    
                    // The window closes before the event is raised.
                    this.Close();

                    this.Dispatcher.Invoke(DispatcherPriority.Input, (Action)(() => { newFileFinish(tempFile); }));

                }
                catch (Exception ex)
                {
                   
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => { errorBack(ex.Message); }));
                }
            }
            else
            {
                if (changeFlg)
                {
                    //重命名
                    try
                    {
                        // If the move throws, for example because the target already exists, the
                        // message goes to errorBack and the dialog stays open.
                        Directory.Move(oldName, tempFile);
                        this.Close();
                        
                        this.Dispatcher.Invoke(DispatcherPriority.Input, (Action)(() => { renameFileFinish(tempFile); }));
                    }
                    catch (Exception ex)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => { errorBack(ex.Message); }));
                    }
                }
                else
                {
                    
                    this.Dispatcher.Invoke(DispatcherPriority.Input, (Action)(() => { errorBack("相册已经存在"); }));
                }
            }

        }
        private void cancle_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int index = this.textBox.SelectionStart;

                // With the caret at 0 there is no character before it to remove, so every check is
                // skipped.
                if (index == 0)
                {
                    return;
                }
                if (this.textBox.Text.Trim().StartsWith("."))
                {
                    errorBack("不能以“.”开头");
                    // Cuts the single character just before the caret, taken to be the one that
                    // made the text start with a dot.
                    this.textBox.Text = this.textBox.Text.Substring(0, index-1) + this.textBox.Text.Substring(index, this.textBox.Text.Length - index);
                    return;
                }
                // 如果输入新值后含有禁止字符，提示用户。
                if (this.textBox.Text.IndexOfAny(special.ToCharArray()) >= 0)
                {
                    errorBack("不能包含("+special+")");
                    // The new caret position is the count of allowed characters before the old
                    // caret. For example, "ab*c" with the caret at 3 gives 2, which puts the caret
                    // after "ab" once "*" is removed.
                    int caret = this.textBox.Text.Substring(0, index).Count(c => special.IndexOf(c) < 0);
                    this.textBox.Text = new String(this.textBox.Text.Where(c => special.IndexOf(c) < 0).ToArray());
                    textBox.Select(caret, 0);
                }
                else
                {
                    String txt = this.textBox.Text;
                    // Uses GetLength, so a non-ASCII character counts as two toward the MaxLength
                    // of 200. The warning starts at 199, and a character is removed only above
                    // 199.
                    if (GetLength(txt) >= (this.textBox.MaxLength - 1))
                    {
                        if (!isFirst)
                        {
                            errorBack("字符数已到达上限");
                        }
                        if (GetLength(txt) > this.textBox.MaxLength - 1)
                        {
                            
                            // Cuts the character just typed before the caret and puts the caret
                            // back in front of where that character was.
                            this.textBox.Text = this.textBox.Text.Substring(0, index-1) + this.textBox.Text.Substring(index, this.textBox.Text.Length - index);
                            textBox.Select(index -1, 0);
                        }
                    
                    }
       
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString());
            }
            finally
            {
                this.isFirst = false;
            }
        }
        /// <summary>
        /// 获得长度
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private int GetLength(string str)
        {
            // Counts ASCIIEncoding bytes. Non-ASCII characters encode as '?' (63) and count twice,
            // while other characters count once. For example, "ab" plus one Chinese character
            // gives 1 + 1 + 2 = 4.
            if (str.Equals(String.Empty))
                return 0;
            int strlen = 0;
            ASCIIEncoding strData = new ASCIIEncoding();
            //将字符串转换为ASCII编码的字节数字 
            byte[] strBytes = strData.GetBytes(str);
            for (int i = 0; i <= strBytes.Length - 1; i++)
            {
                if (strBytes[i] == 63) //判断是否为汉字或全脚符号 
                    strlen++;
                strlen++;
            }
            return strlen;
        
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The buttons get their handlers only here, so confirm and cancel respond only after
            // Loaded has fired.
            confirm.Click += sure_Click;
            cancel.Click += cancle_Click;
        }
    }
}
