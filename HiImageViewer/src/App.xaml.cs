using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace HiImageViewer
{
    /// <summary>
    /// Starts the viewer. The album passes the picture paths as one argument, separated by CR LF,
    /// with each space replaced by '*'; without arguments an empty viewer opens.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args.Length == 0)
            {
                new MainWindow().Show();
                return;
            }
            List<FileInfo> files = new List<FileInfo>();
            foreach (string arg in e.Args)
            {
                foreach (string path in arg.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    files.Add(new FileInfo(path.Replace("*", " ")));
                }
            }
            new MainWindow(files).Show();
        }
    }
}
