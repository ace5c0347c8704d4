/*
 * Two values, Active and Inactive, passed with the volume to SVolumeReceiver.OnVolumeEvent.
 */
namespace SYDENOR
{
    public enum SVolumeEvents
    {
        Active,
        Inactive
    }
}
