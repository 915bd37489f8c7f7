namespace QUADATO.Harness.Core.Common
{
    /// <summary>
    /// A recorded change of a member of an object, for undo: the old and the new value.
    /// </summary>
    public class ChangedItem
    {
        /// <summary>
        /// Records a change; <paramref name="newValue"/> may be filled in later through <see cref="NewValue"/>.
        /// </summary>
        public ChangedItem(object owner, string memberName, object oldValue, object newValue, bool isField)
        {
            Owner = owner;
            MemberName = memberName;
            OldValue = oldValue;
            NewValue = newValue;
            IsField = isField;
        }

        /// <summary>
        /// The changed object.
        /// </summary>
        public object Owner { get; private set; }

        /// <summary>
        /// Name of the changed member.
        /// </summary>
        public string MemberName { get; private set; }

        /// <summary>
        /// Value before the change.
        /// </summary>
        public object OldValue { get; set; }

        /// <summary>
        /// Value after the change.
        /// </summary>
        public object NewValue { get; set; }

        /// <summary>
        /// True when the member is a field, false when it is a property.
        /// </summary>
        public bool IsField { get; private set; }
    }
}
