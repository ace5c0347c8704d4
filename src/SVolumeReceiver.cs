namespace SYDENOR
{
    /// <summary>
    /// Component beside an SVolume that hears when the volume becomes active or inactive.
    /// </summary>
    public interface SVolumeReceiver
    {
        void OnVolumeEvent(SVolumeEvents ev, SVolume volume);
    }
}
