using System;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Operators
{
    /// <summary>
    /// Event arguments for a stage finish event
    /// </summary>
    public class OpStageEventArgs : EventArgs
    {
        /// <summary>
        /// Stage ID
        /// </summary>
        protected int _id;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">Stage ID</param>
        public OpStageEventArgs(int id)
        {
            // The stage ID is stored unchecked, so any int, including zero or negative values,
            // passes through as given.
            _id = id;
        }

        /// <summary>
        ///  Get stage ID
        /// </summary>
        public int StageID
        {
            get { return _id; }
        }
    }

    /// <summary>
    /// Event arguments for a stage finish event with points
    /// </summary>
    public class OpStagePointEventArgs : OpStageEventArgs
    {
        /// <summary>
        /// Current stage point
        /// </summary>
        protected Point3 _pt;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">Stage ID</param>
        /// <param name="stepPoint">Current stage point</param>
        public OpStagePointEventArgs(int id, Point3 stepPoint) : base(id)
        {
            // The point is stored as given, so an invalid point passes through unchanged to
            // StepPoint.
            _pt = stepPoint;
        }

        /// <summary>
        /// Get current stage point
        /// </summary>
        public Point3 StepPoint
        {
            get { return _pt; }
        }
    }
}
