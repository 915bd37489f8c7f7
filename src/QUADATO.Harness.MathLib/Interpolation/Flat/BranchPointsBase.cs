using System.Collections;
using System.Collections.Generic;

namespace QUADATO.Harness.MathLib.Interpolation.Flat
{
    /// <summary>
    /// The points of one branch of a flat cable, in path order, with the branch data.
    /// </summary>
    public abstract class BranchPointsBase : IEnumerable<FlatPoint>
    {
        /// <summary>Creates the branch points.</summary>
        protected BranchPointsBase(BranchInfo info)
        {
            BranchInfo = info;
        }

        /// <summary>Data of the branch.</summary>
        public BranchInfo BranchInfo { get; private set; }

        /// <summary>The points of the branch in path order.</summary>
        protected abstract IEnumerable<FlatPoint> Points { get; }

        /// <summary>All cross-sections along the branch, as the interpolator computes them.</summary>
        public IEnumerable<FlatPoint> GetTrajectory(InterpolatorBase interpolator)
        {
            return interpolator.GetTrajectory(this);
        }

        /// <inheritdoc/>
        public IEnumerator<FlatPoint> GetEnumerator()
        {
            return Points.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
