/*
 * Watches USB plug and unplug events through WMI. One shared instance, created on first request,
 * owns up to two event watchers. They poll root\CIMV2 for Win32_USBControllerDevice instances
 * being created or deleted and pass each event to the caller's handler. A handler can hand that
 * event to WhoUSBControllerDevice to read out the device instance path.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace Win32API
{
    /// <summary>
    /// USB 操作类型
    /// </summary>
    public enum USBOpertaion
    {
        NONE,
        INSERT,
        REMOVE,
        MAX
    }

    /// <summary>
    /// USB 控制器设备：Dependent 为设备实例路径，如 USB\\VID_xxxx&amp;PID_xxxx\\序列号
    /// </summary>
    public class USBControllerDevice
    {
        public string Dependent;
    }

    /// <summary>
    /// 用 WMI 监视 USB 设备插拔
    /// </summary>
    public class USBWatcher
    {
        private static USBWatcher _instance;

        private ManagementEventWatcher insertWatcher;

        private ManagementEventWatcher removeWatcher;

        /// <summary>
        /// Creates the shared instance on the first call; every later call returns that same
        /// object.
        /// </summary>
        public static USBWatcher GetInstance()
        {
            if (_instance == null)
            {
                _instance = new USBWatcher();
            }
            return _instance;
        }

        /// <summary>
        /// 添加插入、拔出事件，每 withinInterval 查询一次
        /// </summary>
        public bool AddUSBEventWatcher(EventArrivedEventHandler usbInsertHandler, EventArrivedEventHandler usbRemoveHandler, TimeSpan withinInterval)
        {
            // Any failure while building or starting a watcher is caught and reported as false; a
            // watcher already started before the failure keeps running.
            try
            {
                ManagementScope scope = new ManagementScope("root\\CIMV2");
                if (usbInsertHandler != null)
                {
                    // withinInterval becomes the query's WITHIN polling interval, so an insertion
                    // may be reported up to that long after it happens.
                    insertWatcher = new ManagementEventWatcher(scope, new WqlEventQuery("__InstanceCreationEvent", withinInterval, "TargetInstance ISA 'Win32_USBControllerDevice'"));
                    insertWatcher.EventArrived += usbInsertHandler;
                    insertWatcher.Start();
                }
                if (usbRemoveHandler != null)
                {
                    removeWatcher = new ManagementEventWatcher(scope, new WqlEventQuery("__InstanceDeletionEvent", withinInterval, "TargetInstance ISA 'Win32_USBControllerDevice'"));
                    removeWatcher.EventArrived += usbRemoveHandler;
                    removeWatcher.Start();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 从事件中取出 USB 控制器设备
        /// </summary>
        public static USBControllerDevice[] WhoUSBControllerDevice(EventArrivedEventArgs e)
        {
            List<USBControllerDevice> list = new List<USBControllerDevice>();
            ManagementBaseObject target = e.NewEvent["TargetInstance"] as ManagementBaseObject;
            if (target != null && target.ClassPath.ClassName == "Win32_USBControllerDevice")
            {
                // Dependent is a WMI path: ...Win32_PnPEntity.DeviceID="USB\\VID_xxxx&PID_xxxx\\serial"
                string dependent = target["Dependent"] as string;
                if (dependent != null)
                {
                    // With Dependent ending in DeviceID="USB\\VID_1234&PID_5678\\ABC", start lands
                    // just past the first quote and end on the last, so only the text between them
                    // is kept. With no quote both are 0 and -1, and with one quote end is one less
                    // than start, so the whole string is kept.
                    int start = dependent.IndexOf('"') + 1;
                    int end = dependent.LastIndexOf('"');
                    list.Add(new USBControllerDevice { Dependent = end > start ? dependent.Substring(start, end - start) : dependent });
                }
            }
            // An event of another class, or one without a Dependent value, yields an empty array,
            // not null.
            return list.ToArray();
        }
    }
}
