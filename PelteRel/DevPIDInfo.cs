/*
 * Pairs two Common.VidPid values, one for the dongle and one for the device.
 */
namespace PelteRel
{
    class DevPIDInfo
    {
        public Common.VidPid DonglePID { get; set; }
        public Common.VidPid DevicePID { get; set; }
    }
}
