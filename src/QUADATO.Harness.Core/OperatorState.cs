namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Whether an operator is attached to its graphics control (receives its input events) or not.
    /// </summary>
    public enum OperatorState
    {
        Detached,
        Attached
    }
}
