namespace QUADATO.Harness.Common.Persistence
{
    /// <summary>
    /// An object that still reads keys of members that older versions wrote and that were removed.
    /// </summary>
    public interface IWithRemovedFields
    {
        /// <summary>The handler that knows the removed keys of this object.</summary>
        IVersionDeserializer RemovedFieldHandler { get; }
    }
}
