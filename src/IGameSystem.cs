namespace SYDENOR
{
    /// <summary>
    /// A system that GameSystems creates from its GameSystemMark and drives.
    /// </summary>
    public interface IGameSystem
    {
        void InitSystem();
        void DestroySystem();
        void UpdateSystem();
        void FixedUpdateSystem();
        void HandleEvent(string ev, object[] args);
    }
}
