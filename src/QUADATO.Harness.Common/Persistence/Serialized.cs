namespace QUADATO.Harness.Common.Persistence
{
    /// <summary>
    /// Older spelling of the persistence attributes: <c>[Serialized.SerializedClass("tag")]</c>.
    /// Not an attribute itself, so <c>[Serialized("key")]</c> still means <see cref="SerializedAttribute"/>.
    /// </summary>
    public static class Serialized
    {
        /// <summary>Same as <see cref="SerializedClassAttribute"/>.</summary>
        public class SerializedClass : SerializedClassAttribute
        {
            /// <summary>Creates the attribute with the class tag.</summary>
            public SerializedClass(string id) : base(id)
            {
            }
        }
    }
}
