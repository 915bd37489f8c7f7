// Stand-in for the licence service (QUADATO.Harness.Core.Lampy.Lamparna), which is not rebuilt.
// It reports no licence: always a trial, never an education licence. Nothing changes that.
namespace QUADATO.Harness.Core.Lampy
{
    /// <summary>
    /// Stand-in for the licence service: reports that no licence is present.
    /// </summary>
    public sealed class Lamparna
    {
        private static readonly Lamparna _instance = new Lamparna();

        private Lamparna()
        {
        }

        /// <summary>
        /// The single licence service.
        /// </summary>
        public static Lamparna Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// True when the program runs as a trial; without a licence always true.
        /// </summary>
        public bool IsTrial()
        {
            return true;
        }

        /// <summary>
        /// True when an education licence is present; without a licence always false.
        /// </summary>
        public bool IsEDU()
        {
            return false;
        }
    }
}
