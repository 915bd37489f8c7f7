namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// An object that can be put in a selection set.
    /// </summary>
    public interface ISelectable<T>
    {
        /// <summary>Whether the object may be selected.</summary>
        bool Selectable { get; set; }

        /// <summary>Called when the object is selected.</summary>
        void OnSelect();

        /// <summary>Called when the object is deselected.</summary>
        void OnDeselect();
    }
}
