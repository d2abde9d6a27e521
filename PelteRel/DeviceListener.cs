/*
 * Turns Windows device-change broadcasts into events for watched USB IDs. Start registers the
 * window for HID interface notices, and the window hands each of its messages to Process. Process
 * keeps only arrivals and completed removals of device interfaces, reads the VID and PID from the
 * interface name, and raises RaiseDeviceEvent when that pair is watched. AddDevice and RemoveAll
 * change the watched list under a lock, since they may run on a different thread from Process.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace PelteRel
{
    /// <summary>
    /// Raises RaiseDeviceEvent when a watched dongle or mouse arrives or is removed, from the
    /// WM_DEVICECHANGE messages that the window hands to Process.
    /// </summary>
    public class DeviceListener
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        /// <summary>
        /// Tells RegisterDeviceNotification that hRecipient is a window handle, so notices arrive
        /// as WM_DEVICECHANGE messages to that window.
        /// </summary>
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        // The offset of dbcc_name in DEV_BROADCAST_DEVICEINTERFACE: three DWORDs and a GUID.
        private const int NameOffset = 28;
        private static readonly Guid GUID_DEVINTERFACE_HID = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030");
        /// <summary>
        /// Finds the IDs in an interface name. For a name such as
        /// \\?\hid#vid_f1e7&amp;pid_0107&amp;mi_00#..., group 1 is f1e7 and group 2 is 0107,
        /// matched without regard to case.
        /// </summary>
        private static readonly Regex IdPattern = new Regex("VID_([0-9A-F]{4}).*PID_([0-9A-F]{4})", RegexOptions.IgnoreCase);

        /// <summary>
        /// Duplicates may be added. Find takes the first match, so one event is raised either way.
        /// </summary>
        private readonly List<Common.VidPid> watched = new List<Common.VidPid>();
        private IntPtr notification = IntPtr.Zero;

        public event EventHandler<DeviceListenerEvent> RaiseDeviceEvent;

        /// <summary>
        /// dbcc_name holds only the first UTF-16 unit of the variable-length name, so Process reads
        /// the name at NameOffset instead of through this struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DEV_BROADCAST_DEVICEINTERFACE notificationFilter, int flags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);

        public void AddDevice(Common.VidPid vidPid)
        {
            // MainWindow adds from a worker thread while the window's messages reach Process.
            lock (watched)
            {
                watched.Add(vidPid);
            }
        }

        public void Start(IntPtr hwnd)
        {
            var filter = new DEV_BROADCAST_DEVICEINTERFACE();
            filter.dbcc_size = Marshal.SizeOf(filter);
            filter.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            filter.dbcc_classguid = GUID_DEVINTERFACE_HID;
            notification = RegisterDeviceNotification(hwnd, ref filter, DEVICE_NOTIFY_WINDOW_HANDLE);
        }

        public void Process(int msg, IntPtr wParam, IntPtr lParam)
        {
            // Every window message comes here, so wParam is compared only once msg is WM_DEVICECHANGE.
            if (msg != WM_DEVICECHANGE)
            {
                return;
            }
            long change = wParam.ToInt64();
            // Offset 4 is dbcc_devicetype. Only device-interface broadcasts carry the name at
            // NameOffset, so other types and a null lParam stop here, before the name is read.
            if ((change != DBT_DEVICEARRIVAL && change != DBT_DEVICEREMOVECOMPLETE)
                || lParam == IntPtr.Zero || Marshal.ReadInt32(lParam, 4) != DBT_DEVTYP_DEVICEINTERFACE)
            {
                return;
            }

            Match ids = IdPattern.Match(Marshal.PtrToStringUni(lParam + NameOffset));
            if (!ids.Success)
            {
                return;
            }
            Common.VidPid found;
            lock (watched)
            {
                // Compares the hex texts without regard to case, so the lowercase f1e7 from a name
                // equals the F1E7 that VidPid stores.
                found = watched.Find(v => string.Equals(v.GetVID(), ids.Groups[1].Value, StringComparison.OrdinalIgnoreCase)
                                       && string.Equals(v.GetPID(), ids.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
            }
            // Find returns default(VidPid) when nothing matches, and only that value has a null
            // PID, so this check tells a match from no match.
            if (found.GetPID() != null)
            {
                // Raised on the thread that called Process, after the lock is released. connected
                // is true for an arrival and false for a completed removal.
                RaiseDeviceEvent?.Invoke(this, new DeviceListenerEvent(found, change == DBT_DEVICEARRIVAL));
            }
        }

        public void RemoveAll()
        {
            lock (watched)
            {
                watched.Clear();
            }
            if (notification != IntPtr.Zero)
            {
                UnregisterDeviceNotification(notification);
                // Reset so that a second RemoveAll skips the unregister.
                notification = IntPtr.Zero;
            }
        }
    }

    public class DeviceListenerEvent : EventArgs
    {
        private readonly Common.VidPid vidPid;
        private readonly bool connected;

        public DeviceListenerEvent(Common.VidPid vidPid, bool connected)
        {
            this.vidPid = vidPid;
            this.connected = connected;
        }

        public bool IsConnected() { return connected; }
        public Common.VidPid GetVidPid() { return vidPid; }
    }
}
