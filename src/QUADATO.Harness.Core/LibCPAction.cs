namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Action of a library control point that its parent lead paths are notified of.
    /// </summary>
    public enum LibCPAction
    {
        MOVE,
        DELETE,
        DELETE_UNDO
    }
}
