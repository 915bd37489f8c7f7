namespace QUADATO.Harness.Common.Persistence.Serialization.Parsers
{
    /// <summary>
    /// Converts instances of a registered type to and from their own text or binary form
    /// (see <c>ClassSerializationInfoCollection.RegisterType</c>).
    /// </summary>
    public interface IObjectParser
    {
        /// <summary>The text form of the instance, or null when text is not supported.</summary>
        string GetParsableText(object instance);

        /// <summary>The instance represented by the text, or null when parsing failed.</summary>
        object ParseObject(string data);

        /// <summary>The binary form of the instance, or null when binary is not supported for it.</summary>
        byte[] GetBinaryData(object instance);

        /// <summary>The instance represented by the bytes, or null.</summary>
        object DecodeObject(byte[] data);
    }
}
