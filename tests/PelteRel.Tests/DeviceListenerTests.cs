/*
 * Feeds DeviceListener.Process hand-built device broadcasts and records what it raises. Each test
 * gets a fresh listener that watches one dongle ID. Send lays out the message in unmanaged memory
 * and frees it once Process returns, so Process must finish reading the name before it returns.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;

namespace PelteRel.Tests
{
    /// <summary>
    /// WM_DEVICECHANGE messages handed to DeviceListener.Process as the windows do.
    /// </summary>
    public class DeviceListenerTests
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVNODES_CHANGED = 0x0007;

        private readonly DeviceListener listener = new DeviceListener();
        private readonly List<DeviceListenerEvent> raised = new List<DeviceListenerEvent>();

        public DeviceListenerTests()
        {
            listener.RaiseDeviceEvent += (sender, e) => raised.Add(e);
            listener.AddDevice(Common.nagaprodonglevidpid);
        }

        /// <summary>
        /// Sends a DEV_BROADCAST_DEVICEINTERFACE with the given name, laid out as Windows sends it.
        /// </summary>
        private void Send(int msg, int change, string name)
        {
            // The size is the 28-byte header plus the name in UTF-16 with its terminator: 2 bytes
            // per character and 2 more.
            int size = 28 + (name.Length + 1) * 2;
            IntPtr message = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.WriteInt32(message, 0, size);
                // Offsets 0, 4, 8 and 12 hold dbcc_size, dbcc_devicetype 5 (device interface),
                // dbcc_reserved and the class GUID. The name starts at 28, where Process reads it.
                Marshal.WriteInt32(message, 4, 5);
                Marshal.WriteInt32(message, 8, 0);
                Marshal.Copy(new Guid("4D1E55B2-F16F-11CF-88CB-001111000030").ToByteArray(), 0, message + 12, 16);
                byte[] text = System.Text.Encoding.Unicode.GetBytes(name + "\0");
                Marshal.Copy(text, 0, message + 28, text.Length);
                listener.Process(msg, new IntPtr(change), message);
            }
            finally
            {
                Marshal.FreeHGlobal(message);
            }
        }

        private static string NameOf(Common.VidPid id)
        {
            // The name is lowercased so that a match shows Process compares IDs without regard to
            // case. The doubled braces put literal braces around the GUID.
            return $@"\\?\hid#vid_{id.GetVID()}&pid_{id.GetPID()}&mi_00#7&2a4b1c3d&0&0000#{{4d1e55b2-f16f-11cf-88cb-001111000030}}".ToLowerInvariant();
        }

        [Fact]
        public void ArrivalAndRemovalOfAWatchedIdRaiseTheWatchedId()
        {
            Send(WM_DEVICECHANGE, DBT_DEVICEARRIVAL, NameOf(Common.nagaprodonglevidpid));
            Send(WM_DEVICECHANGE, DBT_DEVICEREMOVECOMPLETE, NameOf(Common.nagaprodonglevidpid));

            // Both events arrive in order, and the record struct's == compares the IDs by value.
            Assert.Equal(2, raised.Count);
            Assert.True(raised[0].IsConnected());
            Assert.False(raised[1].IsConnected());
            Assert.True(raised[0].GetVidPid() == Common.nagaprodonglevidpid);
            Assert.True(raised[1].GetVidPid() == Common.nagaprodonglevidpid);
        }

        [Fact]
        public void OtherIdsAndOtherMessagesRaiseNothing()
        {
            // An unwatched ID, a change code other than arrival or removal, and a message other
            // than WM_DEVICECHANGE are each dropped.
            Send(WM_DEVICECHANGE, DBT_DEVICEARRIVAL, NameOf(Common.nagapromousevidpid));
            Send(WM_DEVICECHANGE, DBT_DEVNODES_CHANGED, NameOf(Common.nagaprodonglevidpid));
            Send(0x0201, DBT_DEVICEARRIVAL, NameOf(Common.nagaprodonglevidpid));

            Assert.Empty(raised);
        }

        [Fact]
        public void NothingIsRaisedAfterRemoveAll()
        {
            // RemoveAll empties the watched list, so the arrival finds no match. Without Start
            // there is no registration to undo.
            listener.RemoveAll();
            Send(WM_DEVICECHANGE, DBT_DEVICEARRIVAL, NameOf(Common.nagaprodonglevidpid));

            Assert.Empty(raised);
        }
    }
}
