namespace QUADATO.Harness.Common.Persistence
{
    /// <summary>
    /// Hooks that the persistence framework calls around writing and reading an object.
    /// </summary>
    public interface ICustomSerializable
    {
        /// <summary>Called before the marked members are written.</summary>
        void BeforeSerialize();

        /// <summary>Called after the marked members are written.</summary>
        void AfterSerialize();

        /// <summary>Called after the instance is created and before its members are read.</summary>
        void BeforeDeserialize();

        /// <summary>Called after all members are read.</summary>
        void AfterDeserialize();

        /// <summary>
        /// Asked for members marked with <c>ShouldAskForSer</c>: returns false when the member (given by its
        /// field or property name) is not written.
        /// </summary>
        bool ShouldSerialize(string fieldName);
    }
}
