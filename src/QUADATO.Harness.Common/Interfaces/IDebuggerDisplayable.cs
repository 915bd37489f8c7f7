namespace QUADATO.Harness.Common.Interfaces
{
    /// <summary>
    /// An object with a short text shown for it in the debugger.
    /// </summary>
    public interface IDebuggerDisplayable
    {
        /// <summary>
        /// The text shown in the debugger.
        /// </summary>
        string DebuggerDisplay { get; }
    }
}
