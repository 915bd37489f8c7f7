using System;

namespace QUADATO.Harness.Core.Events
{
    /// <summary>
    /// Progress of a work made of several steps: the current step, the number of steps and the
    /// progress of the current step in percent.
    /// </summary>
    public class MultiProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the progress.
        /// </summary>
        public MultiProgressChangedEventArgs(int step, int stepCount, int progressPercentage)
        {
            Step = step;
            StepCount = stepCount;
            ProgressPercentage = progressPercentage;
        }

        /// <summary>Current step (0-based).</summary>
        public int Step { get; private set; }

        /// <summary>Number of steps.</summary>
        public int StepCount { get; private set; }

        /// <summary>Progress of the current step, 0 to 100.</summary>
        public int ProgressPercentage { get; private set; }
    }
}
