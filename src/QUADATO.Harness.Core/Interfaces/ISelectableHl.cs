namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// An object that can be selected and highlighted (put in selection and highlight sets).
    /// </summary>
    public interface ISelectableHl<T> : ISelectable<T>
    {
        /// <summary>Whether the object may be highlighted.</summary>
        bool Highlightable { get; set; }

        /// <summary>Called when the object is highlighted.</summary>
        void OnHighlight();

        /// <summary>Called when the highlight of the object is removed.</summary>
        void OnDeHighlight();
    }
}
