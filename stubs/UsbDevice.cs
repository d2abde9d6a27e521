// Stand-in for the USB dongles and mice and for the vendor's Windows services, which no machine here
// has. It holds them in memory: it starts empty, and tests plug devices in, put mice in pairing mode
// and start services. Compiled into the program as Common.device.
using System.Collections.Generic;

namespace PelteRel
{
    public class UsbDevice
    {
        /// <summary>
        /// The dongles and mice plugged in by USB, keyed by VID and PID, with the pairing ID each
        /// holds (null for none).
        /// </summary>
        public Dictionary<(uint Vid, uint Pid), string> Plugged { get; } = new Dictionary<(uint Vid, uint Pid), string>();

        /// <summary>
        /// The pairing IDs of the mice waiting in pairing mode within reach of a dongle.
        /// </summary>
        public List<string> MiceInPairingMode { get; } = new List<string>();

        /// <summary>
        /// The names of the vendor's services that run.
        /// </summary>
        public HashSet<string> Services { get; } = new HashSet<string>();

        public bool IsExist(uint vid, uint pid, string path, Common.DeviceType type)
        {
            return Plugged.ContainsKey((vid, pid));
        }

        public void StopSvc(string name)
        {
            Services.Remove(name);
        }

        public string ReadPairingId(uint vid, uint pid)
        {
            return Plugged[(vid, pid)];
        }

        public void WritePairingId(uint vid, uint pid, string pairingId)
        {
            Plugged[(vid, pid)] = pairingId;
        }

        /// <summary>
        /// The dongle links the first mouse waiting in pairing mode and takes its pairing ID; false
        /// when none waits.
        /// </summary>
        public bool EnterPairingMode(uint vid, uint pid)
        {
            if (MiceInPairingMode.Count == 0)
            {
                return false;
            }
            Plugged[(vid, pid)] = MiceInPairingMode[0];
            MiceInPairingMode.RemoveAt(0);
            return true;
        }
    }
}
