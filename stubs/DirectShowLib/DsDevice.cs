// Replaces DirectShowLib's DsDevice and FilterCategory: a plain stand-in that lists one
// stand-in camera for the video input category and no other device.
using System;

namespace DirectShowLib
{
    public static class FilterCategory
    {
        /// <summary>CLSID_VideoInputDeviceCategory.</summary>
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    public class DsDevice
    {
        /// <summary>Device path of the one stand-in camera.</summary>
        public const string StandInCameraPath = @"@device:pnp:\\?\usb#vid_0000&pid_0000&mi_00#0&0000000&0&0000#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\global";

        public DsDevice(string name, string devicePath)
        {
            Name = name;
            DevicePath = devicePath;
        }

        public string Name { get; private set; }

        public string DevicePath { get; private set; }

        public static DsDevice[] GetDevicesOfCat(Guid filterCategory)
        {
            if (filterCategory == FilterCategory.VideoInputDevice)
                return new[] { new DsDevice("Stand-in Camera", StandInCameraPath) };
            return new DsDevice[0];
        }
    }
}
