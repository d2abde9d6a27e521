/*
 * Names four dongle kinds; Normal is zero, the default value.
 */
namespace PelteRel
{
    public enum DongleType
    {
        Normal,
        HyperPolling,
        Gen2,
        Dock,
    }
}
