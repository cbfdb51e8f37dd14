// Replaces WPFMediaKit's VideoCaptureElement and MultimediaUtil: a plain stand-in that shows
// a blank (black) frame of the desired size while "playing" the selected capture device.
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DirectShowLib;

namespace WPFMediaKit.DirectShow.Controls
{
    public static class MultimediaUtil
    {
        public static string[] VideoInputsDevicePaths
        {
            get { return DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice).Select(d => d.DevicePath).ToArray(); }
        }
    }

    /// <summary>
    /// Derives from Image with plain properties, unlike WPFMediaKit, whose element renders through
    /// Direct3D and makes the device and desired sizes dependency properties.
    /// </summary>
    public class VideoCaptureElement : Image
    {
        public VideoCaptureElement()
        {
            DesiredPixelWidth = 640;
            DesiredPixelHeight = 480;
        }

        public DsDevice VideoCaptureDevice { get; set; }

        public string VideoCaptureSource { get; set; }

        public int DesiredPixelWidth { get; set; }

        public int DesiredPixelHeight { get; set; }

        public bool IsPlaying { get; private set; }

        public void Play()
        {
            if (VideoCaptureDevice == null && string.IsNullOrEmpty(VideoCaptureSource))
                return;
            int w = DesiredPixelWidth, h = DesiredPixelHeight;
            Source = BitmapSource.Create(w, h, 96, 96, PixelFormats.Bgr32, null, new byte[w * h * 4], w * 4);
            IsPlaying = true;
        }

        public void Stop()
        {
            IsPlaying = false;
        }

        public void Close()
        {
            IsPlaying = false;
            Source = null;
        }
    }
}
