namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// An object whose changes can be grouped: updates wait until <see cref="EndEdit"/>.
    /// </summary>
    public interface IBatchEditable
    {
        /// <summary>Starts a batch of changes.</summary>
        void BeginEdit();

        /// <summary>Ends the batch and applies the changes.</summary>
        void EndEdit();
    }
}
