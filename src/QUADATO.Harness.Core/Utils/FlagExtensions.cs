namespace QUADATO.Harness.Core.Utils
{
    /// <summary>
    /// Flag tests written on the value itself.
    /// </summary>
    public static class FlagExtensions
    {
        /// <summary>
        /// True when all bits of <paramref name="flag"/> are set in <paramref name="flags"/>.
        /// </summary>
        public static bool TestFlag(this int flags, int flag)
        {
            return Utils.TestFlag(flags, flag);
        }
    }
}
