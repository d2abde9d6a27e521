/*
 * Checks Common's pairing helpers on the in-memory devices of Common.device, which the tests fill
 * through its Plugged dictionary and its queue of mice in pairing mode. Key turns a VidPid's hex
 * texts back into the numbers that Common passes, so Plug and Held address the same entries that
 * Common does.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace PelteRel.Tests
{
    /// <summary>
    /// Pairing through Common as DevPairingWindow calls it, on the in-memory devices of Common.device.
    /// </summary>
    public class CommonTests
    {
        /// <summary>
        /// Common.device is static and shared, and xUnit builds a new instance for each test, so
        /// this clears whatever earlier tests plugged or queued.
        /// </summary>
        public CommonTests()
        {
            Common.device.Plugged.Clear();
            Common.device.MiceInPairingMode.Clear();
        }

        private static (uint, uint) Key(Common.VidPid id)
        {
            return (Convert.ToUInt32(id.GetVID(), 16), Convert.ToUInt32(id.GetPID(), 16));
        }

        private static void Plug(Common.VidPid id, string pairingId)
        {
            Common.device.Plugged[Key(id)] = pairingId;
        }

        private static string Held(Common.VidPid id)
        {
            return Common.device.Plugged[Key(id)];
        }

        [Fact]
        public void WiredPairCopiesTheFirstsIdIntoTheSecondInBothOrders()
        {
            Plug(Common.dav2prodonglevidpid, "dongle-1");
            Plug(Common.dav2promousevidpid, "mouse-1");
            // The dongle is first, so its "dongle-1" is copied into the mouse and read back equal,
            // giving 1.
            Assert.Equal(1, Common.WiredPair(Common.dav2prodonglevidpid, false, Common.dav2promousevidpid));
            Assert.Equal("dongle-1", Held(Common.dav2promousevidpid));

            Plug(Common.viperultimatemousevidpid, "mouse-2");
            Plug(Common.viperultimatedonglevidpid, null);
            Assert.Equal(1, Common.WiredPair(Common.viperultimatemousevidpid, true, Common.viperultimatedonglevidpid));
            Assert.Equal("mouse-2", Held(Common.viperultimatedonglevidpid));
        }

        [Fact]
        public void WiredPairTellsAMissingMouseFromAMissingDongle()
        {
            Plug(Common.viperultimatedonglevidpid, "dongle-1");
            // Only the dongle is plugged, so the mouse check fails first with -1. The second pair
            // has only its mouse plugged and gives -2.
            Assert.Equal(-1, Common.WiredPair(Common.viperultimatemousevidpid, true, Common.viperultimatedonglevidpid));

            Plug(Common.nagapromousevidpid, "mouse-1");
            Assert.Equal(-2, Common.WiredPair(Common.nagaprodonglevidpid, false, Common.nagapromousevidpid));
        }

        [Fact]
        public void WiredPairFailsWhenTheFirstHoldsNoId()
        {
            Plug(Common.DeathAdderV3Pro_Dongle_Vidpid, null);
            Plug(Common.DeathAdderV3Pro_Mouse_Vidpid, "mouse-1");
            // The null ID is written over the mouse's "mouse-1", and a null ID gives 0 whatever is
            // read back.
            Assert.Equal(0, Common.WiredPair(Common.DeathAdderV3Pro_Dongle_Vidpid, false, Common.DeathAdderV3Pro_Mouse_Vidpid));
        }

        [Fact]
        public void WirelessPairLinksAWaitingMouse()
        {
            // With nothing plugged the result is -1. Once the dongle is plugged, an empty queue
            // gives 0, and one queued mouse is linked: its ID moves into the dongle and the queue
            // empties.
            Assert.Equal(-1, Common.WirelessPair(Common.orochiv2donglevidpid));

            Plug(Common.orochiv2donglevidpid, "dongle-1");
            Assert.Equal(0, Common.WirelessPair(Common.orochiv2donglevidpid));

            Common.device.MiceInPairingMode.Add("mouse-1");
            Assert.Equal(1, Common.WirelessPair(Common.orochiv2donglevidpid));
            Assert.Equal("mouse-1", Held(Common.orochiv2donglevidpid));
            Assert.Empty(Common.device.MiceInPairingMode);
        }

        [Fact]
        public void CloseAnneEndsTheVendorsRunningApp()
        {
            // A sleeping process under the app's name stands for the running app.
            string app = Path.Combine(Path.GetTempPath(), "Ixtelin Synapse");
            // GetProcessesByName matches the executable's name, so the copy carries the app's
            // name. This step needs /bin/sleep.
            File.Copy("/bin/sleep", app, true);
            using (Process running = Process.Start(app, "30"))
            {
                Common.CloseAnne();
                // The process would sleep 30 seconds, so exiting within 5000 ms shows it was
                // killed.
                Assert.True(running.WaitForExit(5000));
            }
        }

        [Fact]
        public void EveryModelIdHasAProductIdOfItsOwn()
        {
            // Only fields of type VidPid are counted, so NeedSwapStep and device are left out.
            // Adding a model means raising both counts of 20.
            var pids = typeof(Common).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(Common.VidPid))
                .Select(f => ((Common.VidPid)f.GetValue(null)).GetPID())
                .ToList();
            Assert.Equal(20, pids.Count);
            Assert.Equal(20, pids.Distinct().Count());
        }

        [Fact]
        public void AnUnsetIdHasNoProductId()
        {
            // A default VidPid skips its constructor and so keeps null texts. DeviceListener
            // relies on this to spot that nothing matched.
            Assert.Null(new Common.VidPid().GetPID());
        }
    }
}
