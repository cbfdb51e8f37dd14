// Stand-in for the document camera program GardeFenHSCamera.exe (not available): the whiteboard's
// camera buttons start it, and it shows the arguments it was started with (course id, user id,
// 1 for the teacher, or none from the toolbar button) in a plain window.
using System;
using System.Windows;
using System.Windows.Controls;

namespace GardeFenHSCamera
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            TextBlock text = new TextBlock
            {
                Text = "Document camera\nArguments: " + (args.Length == 0 ? "(none)" : string.Join(" ", args)),
                Margin = new Thickness(20),
                FontSize = 20,
            };
            Window window = new Window { Title = "GardeFenHSCamera", Content = text, SizeToContent = SizeToContent.WidthAndHeight };
            new Application().Run(window);
        }
    }
}
