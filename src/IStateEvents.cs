namespace SYDENOR
{
    /// <summary>
    /// Timed events of an animator state, driven by StateBase.
    /// </summary>
    public interface IStateEvents
    {
        void initEvents();
        void updateEvents(float currentTime, bool cycleFlag);
        void passEvents(float currentTime);
    }
}
