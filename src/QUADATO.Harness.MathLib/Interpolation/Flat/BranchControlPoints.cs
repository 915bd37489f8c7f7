using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.MathLib.Interpolation.Flat
{
    /// <summary>
    /// Branch of flat control points, between which the cable is interpolated.
    /// </summary>
    public class BranchControlPoints : BranchPointsBase
    {
        private readonly IEnumerable<FlatControlPoint> _points;

        /// <summary>Creates the branch from its control points (enumerated anew each time).</summary>
        public BranchControlPoints(BranchInfo info, IEnumerable<FlatControlPoint> points)
            : base(info)
        {
            _points = points ?? new FlatControlPoint[0];
        }

        /// <summary>The control points of the branch.</summary>
        public IEnumerable<FlatControlPoint> ControlPoints
        {
            get { return _points; }
        }

        /// <inheritdoc/>
        protected override IEnumerable<FlatPoint> Points
        {
            get { return _points.Cast<FlatPoint>(); }
        }
    }
}
