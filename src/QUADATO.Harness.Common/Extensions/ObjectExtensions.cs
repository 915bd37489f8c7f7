namespace QUADATO.Harness.Common.Extensions
{
    /// <summary>
    /// Helpers for any object.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// The object's text, or <paramref name="nullText"/> when the object is null.
        /// </summary>
        public static string ToStringEx(this object obj, string nullText)
        {
            return obj == null ? nullText : obj.ToString();
        }

        /// <summary>
        /// The name of the object's type.
        /// </summary>
        public static string GetTypeName(this object obj)
        {
            return obj.GetType().Name;
        }

        /// <summary>
        /// A text naming the object for the log: its type and hash code.
        /// </summary>
        public static string GetObjectIdentifier(this object obj)
        {
            return obj == null ? "null" : obj.GetType().Name + "#" + obj.GetHashCode();
        }

        /// <summary>
        /// Returns the object; reports a red-pill failure owned by <paramref name="owner"/> when it is null.
        /// </summary>
        public static T AssertNotNullRedPill<T>(this T obj, string owner) where T : class
        {
            RedPillMod.Assert(obj != null, owner, "Unexpected null value of " + typeof(T).Name, true);
            return obj;
        }
    }
}
