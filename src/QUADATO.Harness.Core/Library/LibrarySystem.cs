using QUADATO.Harness.Core.Library.Interfaces;

namespace QUADATO.Harness.Core.Library
{
    /// <summary>
    /// The part libraries in use by the application.
    /// </summary>
    public static class LibrarySystem
    {
        private static ILibraryProvider _providerWrite;

        /// <summary>The library read from.</summary>
        public static ILibraryProviderRead Provider { get; set; }

        /// <summary>The library written to; by default the read library when it can be written.</summary>
        public static ILibraryProvider ProviderWrite
        {
            get { return _providerWrite ?? Provider as ILibraryProvider; }
            set { _providerWrite = value; }
        }
    }
}
