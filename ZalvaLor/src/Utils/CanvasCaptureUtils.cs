/*
 * Draws an element into a DrawingVisual, then into a 96-dpi bitmap, and writes that bitmap as a
 * PNG file. Any exception is logged instead of thrown, so a failed capture just leaves no file.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZalvaLor.Utils
{
    public static class CanvasCaptureUtils
    {
        /// <summary>
        /// Saves a picture of a board page as PNG. The page is drawn at the size of the board
        /// (container), with the page's own background, so thumbnails of all pages have one size.
        /// </summary>
        public static void GetCanvasCapture(FrameworkElement element, string fileName, FrameworkElement container)
        {
            try
            {
                // The container's size wins once it has been laid out (ActualWidth above 0);
                // otherwise the element's own size is used. For example, a page 1920 wide inside a
                // board 1600 wide gives a picture 1600 wide.
                double width = container != null && container.ActualWidth > 0 ? container.ActualWidth : element.ActualWidth;
                double height = container != null && container.ActualHeight > 0 ? container.ActualHeight : element.ActualHeight;
                if (width <= 0 || height <= 0)
                {
                    return;
                }
                DrawingVisual visual = new DrawingVisual();
                using (DrawingContext dc = visual.RenderOpen())
                {
                    Rect rect = new Rect(0, 0, width, height);
                    System.Windows.Controls.Panel panel = element as System.Windows.Controls.Panel;
                    // Filling the whole rectangle with the panel's background first covers the
                    // area the element does not reach when the container is larger; that area
                    // would otherwise stay transparent.
                    if (panel != null && panel.Background != null)
                    {
                        dc.DrawRectangle(panel.Background, null, rect);
                    }
                    // With Stretch None and top-left alignment, the element is drawn at its own
                    // scale from the origin, so a larger element is cropped rather than shrunk.
                    dc.DrawRectangle(new VisualBrush(element) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Top }, null, rect);
                }
                // Ceiling rounds fractional sizes up, so a width of 1000.4 gives a bitmap 1001
                // pixels wide.
                RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Ceiling(width), (int)Math.Ceiling(height), 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(visual);
                string dir = Path.GetDirectoryName(fileName);
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                // File.Create replaces any existing file with the same name.
                using (FileStream fs = File.Create(fileName))
                {
                    encoder.Save(fs);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetCanvasCapture " + fileName + ": " + ex.Message);
            }
        }
    }
}
