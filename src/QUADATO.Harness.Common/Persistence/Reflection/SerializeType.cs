namespace QUADATO.Harness.Common.Persistence.Reflection
{
    /// <summary>
    /// How instances of a registered type are written.
    /// </summary>
    public enum SerializeType
    {
        /// <summary>Member by member (the members marked with <c>SerializedAttribute</c>).</summary>
        UserClass,

        /// <summary>Through the <c>IObjectParser</c> registered for the type.</summary>
        Parser
    }
}
