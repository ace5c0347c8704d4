namespace SYDENOR
{
    /// <summary>
    /// A plain object that SObjectPool hands out and takes back.
    /// </summary>
    public interface PoolInterface
    {
        void SetActiveInPool(bool active);
        bool IsActiveInPool();
        void DestroyInPool();
    }
}
