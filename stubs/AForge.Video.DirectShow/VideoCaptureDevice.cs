// Replaces AForge.Video.DirectShow's FilterCategory, FilterInfoCollection, VideoCaptureDevice and
// VideoCapabilities: a plain stand-in over the cameras that DirectShowLib's stub lists.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DirectShowLib;

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = DirectShowLib.FilterCategory.VideoInputDevice;
    }

    public class FilterInfo
    {
        public FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }

        public string Name { get; private set; }

        public string MonikerString { get; private set; }
    }

    public class FilterInfoCollection : List<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
            : base(DsDevice.GetDevicesOfCat(category).Select(d => new FilterInfo(d.Name, d.DevicePath)))
        {
        }
    }

    public class VideoCapabilities
    {
        public VideoCapabilities(Size frameSize)
        {
            FrameSize = frameSize;
        }

        public Size FrameSize { get; private set; }
    }

    public class VideoCaptureDevice
    {
        private static readonly Size[] StandInSizes = { new Size(640, 480), new Size(1280, 720), new Size(1920, 1080) };

        public VideoCaptureDevice(string deviceMoniker)
        {
            bool known = DsDevice.GetDevicesOfCat(DirectShowLib.FilterCategory.VideoInputDevice)
                .Any(d => string.Equals(d.DevicePath, deviceMoniker, StringComparison.OrdinalIgnoreCase));
            // Every listed camera gets these three fixed sizes, unlike AForge, which reads the
            // sizes the device reports.
            VideoCapabilities = known ? StandInSizes.Select(s => new VideoCapabilities(s)).ToArray() : new VideoCapabilities[0];
        }

        public VideoCapabilities[] VideoCapabilities { get; private set; }

        /// <summary>
        /// This does nothing here, whereas AForge's Stop ends the capture thread.
        /// </summary>
        public void Stop()
        {
        }
    }
}
