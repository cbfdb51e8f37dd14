/*
 * Shows a confirmation window that deletes the files or folders held by a list of PanelItem
 * entries, using the Visual Basic FileSystem helpers. Confirming starts a background STA thread
 * that does the deleting, so the UI thread stays free. Results go back through Dispatcher.Invoke:
 * deleteFinish receives the items that were removed, and errorBack receives a message. The list
 * passed to the constructor is the one the worker thread reads later.
 */
using Album.util;
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Album.customXaml
{
   /// <summary>
   /// DeleteDialog.xaml 的交互逻辑
   /// </summary>
   public partial class DeleteDialog : Window
   {
      /// <summary>
      /// Subscribers get the items considered deleted; in the multi-item path this is a filtered
      /// list, not the original.
      /// </summary>
      public delegate void DELETEFINISH(List<PanelItem> tempDeleteFilepath);
      public event DELETEFINISH deleteFinish;
      public delegate void ERRORBACK(String msg);
      public event ERRORBACK errorBack;
      /// <summary>
      /// Must hold at least one item when confirming, because the first element is read before the
      /// count is checked.
      /// </summary>
      private List<PanelItem> tempDeleteFilepath;

      public DeleteDialog(List<PanelItem> tempDeleteFilepath)
      {
         InitializeComponent();
         this.tempDeleteFilepath = tempDeleteFilepath;
      }

      //关闭窗口
      private void cancle_Click(object sender, MouseButtonEventArgs e)
      {
         this.Close();
      }

      //点击确定按钮，关闭窗口并删除相应地址的内容
      private void sure_Click(object sender, MouseButtonEventArgs e)
      {
         System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(delegate
         {
            // Read up front but used only in the single-item branch.
            String source = tempDeleteFilepath.ElementAt(0).getFilePath();
            
                           if (tempDeleteFilepath.Count > 1)
                           {
                              deleteList(tempDeleteFilepath);
                              // Keeps every item whose path no longer exists. With three items
                              // where the second fails, the loop stops after the first, so only
                              // the first item is kept. A path that was already missing also
                              // counts as deleted.
                              List<PanelItem> deleted = tempDeleteFilepath.Where(p => !File.Exists(p.getFilePath()) && !Directory.Exists(p.getFilePath())).ToList();
                              // Invoke with Send priority blocks the worker until the UI thread
                              // has closed the window and raised the event.
                              Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, (Action)delegate
                              {
                                 Close();
                                 deleteFinish(deleted);
                              });
                           }
                           else
                           {
                              // A missing single path reports an error but leaves the dialog open.
                              if (!File.Exists(source)
                              && !Directory.Exists(source))
                              {
                                 Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, (Action)delegate
                                 {
                                    errorBack("源文件不存在");
                                 });
                                 return;
                              }
                              // File is checked before directory. A path that is neither was
                              // already ruled out above.
                              try
                              {
                                 if (File.Exists(source))
                                 {
                                    deleteFile(source);
                                 }
                                 else
                                 {
                                    deleteDirectory(source);
                                 }
                                 Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, (Action)delegate
                                 {
                                    Close();
                                    deleteFinish(tempDeleteFilepath);
                                 });
                              }
                              //没有权限去访问
                              catch (Exception e1)
                              {
                                 // The exception is logged, but the user only sees a fixed denial
                                 // message, whatever the actual cause.
                                 LogHelper.WriteLog(e1.ToString());
                                 Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, (Action)delegate
                                 {
                                    Close();
                                    errorBack("访问被拒绝");
                                 });

                              }
                           }
         }));
         // The thread is a background thread, so a deletion still running will not keep the
         // process alive on exit.
         thread.SetApartmentState(System.Threading.ApartmentState.STA);
         thread.IsBackground = true;
         thread.Start();

      }
      //删除文件
      private void deleteFile(string fileName)
      {


         FileSystem.DeleteFile(fileName);
      }
      //删除文件夹
      private void deleteDirectory(string directory)
      {

         FileSystem.DeleteDirectory(directory, DeleteDirectoryOption.DeleteAllContents);
      }

      /// <summary>
      /// Deletes each path, checking for a directory before a file, and skips paths that match
      /// neither. The first exception ends the whole loop.
      /// </summary>
      private void deleteList(List<PanelItem> fileListName)
      {
         try
         {
            foreach (PanelItem path in fileListName)
            {
               if (Directory.Exists(path.getFilePath()))
               {
                  FileSystem.DeleteDirectory(path.getFilePath(), DeleteDirectoryOption.DeleteAllContents);
               }
               else if (File.Exists(path.getFilePath()))
               {
                  FileSystem.DeleteFile(path.getFilePath());
               }

            }
         }
         catch
         {
            // Reports failure on the UI thread. The caller still closes the dialog afterwards and
            // reports the items that were removed.
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, (Action)delegate
            {
               errorBack("删除失败");
            });
         }


      }


   }
}
