// Replaces DirectShowLib's DsDevice and FilterCategory: a plain stand-in that lists, for the video
// input category, the USB cameras the machine's registry holds (HKLM\SYSTEM\CurrentControlSet\Enum\USB)
// with the device paths DirectShow gives them; no other device is listed.
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace DirectShowLib
{
    public static class FilterCategory
    {
        /// <summary>CLSID_VideoInputDeviceCategory.</summary>
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    public class DsDevice
    {
        /// <summary>KSCATEGORY_CAPTURE, the interface class that ends a camera's device path.</summary>
        private const string VideoInterface = "{65e8773d-8f56-11d0-a3b9-00a0c9223196}";

        public DsDevice(string name, string devicePath)
        {
            Name = name;
            DevicePath = devicePath;
        }

        public string Name { get; private set; }

        public string DevicePath { get; private set; }

        /// <summary>
        /// Each instance under Enum\USB\&lt;hardware id&gt; of the Camera or Image device class that is
        /// present now (Windows keeps a Control subkey only for started devices), scanners and still
        /// cameras (driver service usbscan) left out, is listed as
        /// "@device:pnp:\\?\usb#&lt;hardware id&gt;#&lt;instance&gt;#{65e8773d-...}\global", named by its
        /// FriendlyName, else by the text after ';' of its DeviceDesc.
        /// </summary>
        public static DsDevice[] GetDevicesOfCat(Guid filterCategory)
        {
            var devices = new List<DsDevice>();
            if (filterCategory != FilterCategory.VideoInputDevice)
                return devices.ToArray();
            using (RegistryKey usb = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB"))
            {
                if (usb == null)
                    return devices.ToArray();
                foreach (string hardwareId in usb.GetSubKeyNames())
                {
                    using (RegistryKey hardware = usb.OpenSubKey(hardwareId))
                    {
                        if (hardware == null)
                            continue;
                        foreach (string instance in hardware.GetSubKeyNames())
                        {
                            using (RegistryKey device = hardware.OpenSubKey(instance))
                            {
                                if (device == null || !Array.Exists(device.GetSubKeyNames(), k => k.Equals("Control", StringComparison.OrdinalIgnoreCase)))
                                    continue;
                                string deviceClass = Convert.ToString(device.GetValue("Class"));
                                string service = Convert.ToString(device.GetValue("Service"));
                                if (!deviceClass.Equals("Camera", StringComparison.OrdinalIgnoreCase) && !deviceClass.Equals("Image", StringComparison.OrdinalIgnoreCase)
                                    || service.Equals("usbscan", StringComparison.OrdinalIgnoreCase))
                                    continue;
                                string name = Convert.ToString(device.GetValue("FriendlyName"));
                                if (name == "")
                                    name = Convert.ToString(device.GetValue("DeviceDesc"));
                                name = name.Substring(name.IndexOf(';') + 1);
                                string path = @"@device:pnp:\\?\usb#" + hardwareId + "#" + instance + "#" + VideoInterface + @"\global";
                                devices.Add(new DsDevice(name, path.ToLowerInvariant()));
                            }
                        }
                    }
                }
            }
            return devices.ToArray();
        }
    }
}
