using System;

namespace QUADATO.Harness.Common
{
    /// <summary>
    /// Holds the one shared instance of <typeparamref name="T"/>, created on first use
    /// through its parameterless constructor (public or not).
    /// </summary>
    public class Singleton<T> where T : class
    {
        private static readonly object _lock = new object();
        private static T _instance;

        /// <summary>
        /// The shared instance; created on the first call.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = (T)Activator.CreateInstance(typeof(T), true);
                        }
                    }
                }
                return _instance;
            }
        }
    }
}
