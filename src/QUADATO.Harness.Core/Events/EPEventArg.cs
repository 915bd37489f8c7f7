using System;

namespace QUADATO.Harness.Core.Events
{
    /// <summary>
    /// Arguments of an event of the <see cref="EventProvider"/>: optional data of the event.
    /// </summary>
    public class EPEventArg : EventArgs
    {
        /// <summary>
        /// Creates arguments without data.
        /// </summary>
        public EPEventArg()
        {
        }

        /// <summary>
        /// Creates arguments with data.
        /// </summary>
        public EPEventArg(object data)
        {
            Data = data;
        }

        /// <summary>
        /// Data of the event.
        /// </summary>
        public object Data { get; set; }
    }
}
