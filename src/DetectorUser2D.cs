namespace SYDENOR
{
    /// <summary>
    /// The user that a 2D detector reports to.
    /// </summary>
    public interface DetectorUser2D
    {
    }
}
