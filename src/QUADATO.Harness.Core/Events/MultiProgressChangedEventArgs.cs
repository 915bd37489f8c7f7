using System;

namespace QUADATO.Harness.Core.Events
{
    /// <summary>
    /// Progress of a work made of several steps: the current step, the number of steps and the
    /// progress of the current step in percent.
    /// </summary>
    public class MultiProgressChangedEventArgs : EventArgs
    {
    }
}
