namespace QUADATO.Harness.Core.Props
{
    /// <summary>
    /// Helpers of <see cref="Property"/>.
    /// </summary>
    public static class PropertyExtensions
    {
        /// <summary>
        /// Same as <see cref="Property.Parse(string, out string)"/> for callers that pass the result by ref.
        /// </summary>
        public static bool Parse(this Property property, string text, ref string result)
        {
            string parsed;
            bool ok = property.Parse(text, out parsed);
            result = parsed;
            return ok;
        }
    }
}
