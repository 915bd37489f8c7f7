namespace QUADATO.Harness.Core.Serialization.Interfaces
{
    /// <summary>
    /// Marks a class whose instances are stored in Flex files by the persistence framework
    /// (its members marked with <c>SerializedAttribute</c>).
    /// </summary>
    public interface IFlexSerializable
    {
    }
}
