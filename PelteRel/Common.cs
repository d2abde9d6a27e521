using System;
using System.Diagnostics;

namespace PelteRel
{
    /// <summary>
    /// The model IDs, the device access and the pairing that the windows share.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// A USB vendor ID and product ID. An unset value gives null for both.
        /// </summary>
        public readonly record struct VidPid
        {
            private readonly string vid;
            private readonly string pid;

            public VidPid(ushort vid, ushort pid)
            {
                // Four-digit hex, as the callers parse them with Convert.ToUInt32(..., 16).
                this.vid = vid.ToString("X4");
                this.pid = pid.ToString("X4");
            }

            public string GetVID() { return vid; }
            public string GetPID() { return pid; }
        }

        public enum DeviceType
        {
            VENDOR,
        }

        private const ushort VendorId = 0xF1E7;

        // Every dongle and every mouse has a product ID of its own: MainWindow keys a dictionary on them.
        public static readonly VidPid basiliskultimatedonglevidpid = new VidPid(VendorId, 0x0101);
        public static readonly VidPid basiliskultimatemousevidpid = new VidPid(VendorId, 0x0102);
        public static readonly VidPid basiliskxhyperspeeddonglevidpid = new VidPid(VendorId, 0x0103);
        public static readonly VidPid dav2prodonglevidpid = new VidPid(VendorId, 0x0104);
        public static readonly VidPid dav2promousevidpid = new VidPid(VendorId, 0x0105);
        public static readonly VidPid DAV2Xdonglevidpid = new VidPid(VendorId, 0x0106);
        public static readonly VidPid nagaprodonglevidpid = new VidPid(VendorId, 0x0107);
        public static readonly VidPid nagapromousevidpid = new VidPid(VendorId, 0x0108);
        public static readonly VidPid orochiv2donglevidpid = new VidPid(VendorId, 0x0109);
        public static readonly VidPid ViperMiniSignatureEdition_Dongle_Vidpid = new VidPid(VendorId, 0x010A);
        public static readonly VidPid ViperMiniSignatureEdition_Mouse_Vidpid = new VidPid(VendorId, 0x010B);
        public static readonly VidPid viperultimatedonglevidpid = new VidPid(VendorId, 0x010C);
        public static readonly VidPid viperultimatemousevidpid = new VidPid(VendorId, 0x010D);
        public static readonly VidPid DeathAdderV3Pro_Dongle_Vidpid = new VidPid(VendorId, 0x010E);
        public static readonly VidPid DeathAdderV3Pro_Mouse_Vidpid = new VidPid(VendorId, 0x010F);
        public static readonly VidPid ViperV3Pro_Dongle_Vidpid = new VidPid(VendorId, 0x0110);
        public static readonly VidPid ViperV3Pro_Mouse_Vidpid = new VidPid(VendorId, 0x0111);
        public static readonly VidPid DeathAdderV4Pro_Dongle_Vidpid = new VidPid(VendorId, 0x0112);
        public static readonly VidPid DeathAdderV4Pro_Mouse_Vidpid = new VidPid(VendorId, 0x0113);
        public static readonly VidPid Boomslang20thAnniversaryEditionDongleVidPid = new VidPid(VendorId, 0x0114);

        /// <summary>
        /// Set by MainWindow when the chosen model's mouse is already plugged in by cable, so the
        /// wired steps show the mouse first.
        /// </summary>
        public static bool NeedSwapStep;

        public static UsbDevice device = new UsbDevice();

        /// <summary>
        /// Copies the pairing ID that first holds into second and reads it back. Returns 1 when it
        /// matches, 0 when not, -1 when the mouse is not plugged in and -2 when the dongle is not.
        /// </summary>
        public static int WiredPair(VidPid first, bool firstIsMouse, VidPid second)
        {
            VidPid mouse = firstIsMouse ? first : second;
            VidPid dongle = firstIsMouse ? second : first;
            if (!IsExist(mouse))
            {
                return -1;
            }
            if (!IsExist(dongle))
            {
                return -2;
            }

            string pairingId = device.ReadPairingId(Vid(first), Pid(first));
            device.WritePairingId(Vid(second), Pid(second), pairingId);
            return pairingId != null && device.ReadPairingId(Vid(second), Pid(second)) == pairingId ? 1 : 0;
        }

        /// <summary>
        /// Puts the dongle in pairing mode. Returns 1 when it linked a mouse waiting in pairing mode,
        /// 0 when none waits and -1 when the dongle is not plugged in.
        /// </summary>
        public static int WirelessPair(VidPid dongle)
        {
            if (!IsExist(dongle))
            {
                return -1;
            }
            return device.EnterPairingMode(Vid(dongle), Pid(dongle)) ? 1 : 0;
        }

        /// <summary>
        /// Ends the vendor's desktop app, so that it lets go of the dongle before pairing.
        /// </summary>
        public static void CloseAnne()
        {
            foreach (Process process in Process.GetProcessesByName("Ixtelin Synapse"))
            {
                process.Kill();
            }
        }

        private static bool IsExist(VidPid vidPid)
        {
            return device.IsExist(Vid(vidPid), Pid(vidPid), null, DeviceType.VENDOR);
        }

        private static uint Vid(VidPid vidPid) { return Convert.ToUInt32(vidPid.GetVID(), 16); }
        private static uint Pid(VidPid vidPid) { return Convert.ToUInt32(vidPid.GetPID(), 16); }
    }
}
