/*
 * Runs a WPF dialog that renames the file or folder behind a MyItem. The constructor fills the
 * text box with the current name minus its extension and caps its length from the parent path.
 * textBox_TextChanged checks each keystroke, strips bad characters and reports problems through
 * errorBack. sure_Click renames on disk through the Visual Basic Computer.FileSystem API, updates
 * the item's FileInfo and labels, raises ReNameBack and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using Microsoft.VisualBasic.Devices;
using Album.util;
using Album.common;
namespace Album.customXaml
{
    /// <summary>
    /// RenameDialog.xaml 的交互逻辑
    /// </summary>
    public partial class RenameDialog : System.Windows.Window
    {
        public delegate void NEWFILEFINISH(MyItem MyItem);

        public delegate void ERRORBACK(string msg);
        /// <summary>
        /// Backing delegate for errorBack. The add and remove accessors combine handlers into it,
        /// and textBox_TextChanged invokes it directly with a message.
        /// </summary>
        private ERRORBACK id;
        public event ERRORBACK errorBack
        {
            add { this.id = (ERRORBACK)ERRORBACK.Combine(this.id, value); }
            remove { this.id = (ERRORBACK)ERRORBACK.Remove(this.id, value); }
        }


        /// <summary>
        /// Backing delegate for ReNameBack. sure_Click invokes it after a successful rename,
        /// passing a status string as the sender and null as the arguments.
        /// </summary>
        private EventHandler ie;
        public event EventHandler ReNameBack
        {
            add { this.ie = (EventHandler)EventHandler.Combine(this.ie, value); }
            remove { this.ie = (EventHandler)EventHandler.Remove(this.ie, value); }
        }

        /// <summary>
        /// Characters rejected as soon as they are typed. textBox_TextChanged checks the character
        /// just before the caret against this set.
        /// </summary>
        private string special = "\\/:/*?<>|\"";

        /// <summary>
        /// 文件所在目录与扩展名之和的字符串的字符长度
        /// </summary>
        private int fileLength = 0;

        /// <summary>
        /// Keeps the "limit reached" message from showing for the first TextChanged handled. The
        /// finally block in textBox_TextChanged clears it.
        /// </summary>
        private bool isFirst = true;

        private MyItem MyItem;

        private string origName;

        /// <summary>
        /// Only the name stem is editable; the extension is re-added on confirm. MaxLength is 200
        /// minus the weighted length of the parent directory plus extension. For example, a folder
        /// of "C:\a\" and extension ".txt" give GetLength 9, so MaxLength is 191.
        /// </summary>
        public RenameDialog(MyItem MyItem)
        {
            this.InitializeComponent();
            this.MyItem = MyItem;
            if (MyItem.fileInfo.Extension == "")
            {
                this.textBox.Text = MyItem.fileInfo.Name;
            }
            else
            {
                this.textBox.Text = MyItem.fileInfo.Name.Substring(0, MyItem.fileInfo.Name.LastIndexOf('.'));
            }
            this.origName = this.textBox.Text;
            this.textBox.Focus();
            // Moves the caret to the end and scrolls there before selecting all, so a long name
            // shows its tail while fully selected.
            this.textBox.Select(textBox.Text.Length, 0);
            this.textBox.ScrollToEnd();
            this.textBox.SelectAll();
            this.isFirst = true;
            if (MyItem.getExtension() == null)
            {
                string tempPath = MyItem.getFilePath();
                string path = tempPath.Substring(0, tempPath.LastIndexOf("\\")) + "\\";
                fileLength = GetLength(path);
                this.textBox.MaxLength = 200 - fileLength;
            }
            else
            {
                string tempPath = MyItem.getFilePath();
                string path = tempPath.Substring(0, tempPath.LastIndexOf("\\")) + "\\" + MyItem.getExtension();
                fileLength = GetLength(path);
                this.textBox.MaxLength = 200 - fileLength;
            }

            sureGrid.Click += new RoutedEventHandler(sure_Click);
            cancleGrid.Click += new RoutedEventHandler(cancle_Click);
            this.Focus();

        }

        /// <summary>
        /// Validation failures write to the hint label and return, leaving the dialog open. Any
        /// exception is only logged, so the dialog also stays open on I/O errors.
        /// </summary>
        private void sure_Click(object sender, EventArgs e)
        {
            try
            {
                this.hint.Text = "";
                // Trimmed stem plus the original extension. RenameDirectory and RenameFile take
                // only this new name, not a full path.
                string deleName = this.textBox.Text.Trim() + (this.MyItem.fileInfo.Extension == "" ? "" : this.MyItem.fileInfo.Extension);
                if (this.textBox.Text.Trim() == "")
                {
                    this.hint.Text = "请输入文件名";
                    return;
                }
                if (this.textBox.Text.Trim().Equals(origName))
                {
                    LogHelper.WriteLog("文件名未修改");

                    this.hint.Text = "文件名未修改";
                    return;
                }
                // A directory goes down the directory path.
                if (Directory.Exists(this.MyItem.getFilePath()))
                {
                    string tempPath = this.MyItem.getFilePath();
                    string path = tempPath.Substring(0, tempPath.LastIndexOf("\\")) + "\\" + deleName;
                    // Directories need a source path shorter than 200 characters and a target of
                    // at most 200 characters. Files below allow targets up to 255.
                    if (!(tempPath.Length < 200))
                    {
                        this.hint.Text = "已选文件名过长，无法修改";
                        return;
                    }
                    if (path.Length > 200)
                    {
                        this.hint.Text = "文件夹名过长";
                        return;
                    }
                    // Refuses to overwrite an existing directory with the same target name and
                    // shows "重复命名" instead.
                    if (!Directory.Exists(path))
                    {
                        Computer Computer = new Computer();
                        Computer.FileSystem.RenameDirectory(tempPath, deleName);
                        this.MyItem.fileInfo = new FileInfo(path);
                        // Directory labels go through CommonMethods.SetShowFormat with the
                        // creation time. File labels below show the bare name.
                        this.MyItem.lableTop.Text = CommonMethods.SetShowFormat(this.MyItem.fileInfo.Name, this.MyItem.fileInfo.CreationTime);
                        this.MyItem.lableButtom.Text = CommonMethods.SetShowFormat(this.MyItem.fileInfo.Name, this.MyItem.fileInfo.CreationTime);
                        ie("重命名成功", null);
                        Close();
                    }
                    else
                    {
                        this.hint.Text = "重复命名";
                    }

                }
                else
                {

                    string tempPath = this.MyItem.getFilePath();
                    string path = tempPath.Substring(0, tempPath.LastIndexOf("\\")) + "\\" + deleName;
                    if (path.Length > 255)
                    {
                        this.hint.Text = "目标文件名过长";
                        return;
                    }
                    // Refuses to overwrite an existing file with the same target name.
                    if (!File.Exists(path))
                    {
                        LogHelper.WriteLog("开始重命名 ");
                        Computer Computer = new Computer();
                        Computer.FileSystem.RenameFile(tempPath, deleName);
                        this.MyItem.fileInfo = new FileInfo(path);
                        this.MyItem.lableTop.Text = this.MyItem.fileInfo.Name;
                        this.MyItem.lableButtom.Text = this.MyItem.fileInfo.Name;
                        ie("重命名成功", null);
                        Close();
                    }
                    else
                    {
                        this.hint.Text = "重复命名";
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message);
            }
        }

        private void cancle_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Reassigning textBox.Text inside this handler raises TextChanged again, so a removal is
        /// re-checked against the shortened text. With the caret at 0 nothing was typed before it,
        /// so only the clear button's visibility is updated.
        /// </summary>
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (this.textBox.Text.Trim().ToString().Length != 0)
                {
                    this.deleteGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    this.deleteGrid.Visibility = Visibility.Collapsed;
                }
                int SelectionStart = this.textBox.SelectionStart;
                if (SelectionStart == 0)
                {
                    return;
                }
                if (this.textBox.Text.Trim().StartsWith("."))
                {
                    id("不能以“.”开头");
                    // Deletes the character just before the caret, the one assumed to have made
                    // the name start with a dot.
                    this.textBox.Text = this.textBox.Text.Substring(0, SelectionStart - 1) + this.textBox.Text.Substring(SelectionStart, this.textBox.Text.Length - SelectionStart);
                    return;
                }
                if (this.special.Contains(textBox.Text.Substring(SelectionStart - 1, 1)))
                {
                    id("不能包含(" + this.special + ")");
                    this.textBox.Text = this.textBox.Text.Substring(0, SelectionStart - 1) + this.textBox.Text.Substring(SelectionStart, this.textBox.Text.Length - SelectionStart);
                    // Puts the caret back where the removed character was.
                    this.textBox.Select(SelectionStart - 1, 0);
                    return;
                }
                // The limit uses the weighted length from GetLength, not the raw character count.
                // At exactly 200 it only warns; above 200 the character before the caret is
                // removed.
                if (GetLength(this.textBox.Text) >= 200)
                {
                    if (!isFirst)
                    {
                        id("字符数已到达上限");
                    }
                    if (GetLength(this.textBox.Text) > 200)
                    {
                        this.textBox.Text = this.textBox.Text.Substring(0, SelectionStart - 1) + this.textBox.Text.Substring(SelectionStart, this.textBox.Text.Length - SelectionStart);
                        this.textBox.Select(SelectionStart - 1, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString());
            }
            finally
            {
                isFirst = false;
            }
        }

        /// <summary>
        /// Clearing the text fires TextChanged, which then collapses the clear button because the
        /// text is empty.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.textBox.Text = "";
        }

        /// <summary>
        /// Weighted length in which each non-ASCII character counts as 2. ASCIIEncoding turns such
        /// characters into byte 63 ('?'), and the loop adds 1 extra for each 63 byte. A literal '?'
        /// is counted as 2 as well. For example, "ab中" becomes bytes 97, 98, 63, giving a length of
        /// 4.
        /// </summary>
        private int GetLength(string str)
        {
            if (str.Equals(string.Empty)) return 0;
            int strlen = 0;
            ASCIIEncoding strData = new ASCIIEncoding();
            byte[] strBytes = strData.GetBytes(str);
            for (int i = 0; i <= strBytes.Length - 1; i++)
            {
                if (strBytes[i] == 63)
                    strlen++;
                strlen++;
            }
            return strlen;
        }
    }
}
