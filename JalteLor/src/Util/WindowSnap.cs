using Common;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JalteLor
{
    /// <summary>
    /// Writes a picture of the board as it is now to AppImgCapture\&lt;app name&gt;\&lt;app name&gt;.png,
    /// the snapshot the launcher shows for a running program (cleared by delCaptureImg).
    /// </summary>
    public class WindowSnap
    {
        public WindowSnap(string appName, int width, int height, FrameworkElement element)
        {
            try
            {
                string dir = Path.Combine(GlobalConst.AppImgCapture, appName);
                Directory.CreateDirectory(dir);
                RenderTargetBitmap rtb = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                rtb.Render(element);
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(rtb));
                using (FileStream fs = new FileStream(Path.Combine(dir, appName + ".png"), FileMode.Create))
                {
                    encoder.Save(fs);
                }
            }
            catch (Exception ex)
            {
                GlobalConst.SAGER_REC_LOG("WindowSnap Error: " + ex.ToString(), GlobalConst.DebugLevelType.Error);
            }
        }
    }
}
