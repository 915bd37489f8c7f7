using System.Collections.Generic;

namespace QUADATO.Harness.MathLib.Interpolation.Flat
{
    /// <summary>
    /// Branch of plain flat points (already the cross-sections of the cable).
    /// </summary>
    public class BranchPoints : BranchPointsBase
    {
        private readonly IEnumerable<FlatPoint> _points;

        /// <summary>Creates the branch from its points (enumerated anew each time).</summary>
        public BranchPoints(BranchInfo info, IEnumerable<FlatPoint> points)
            : base(info)
        {
            _points = points ?? new FlatPoint[0];
        }

        /// <inheritdoc/>
        protected override IEnumerable<FlatPoint> Points
        {
            get { return _points; }
        }
    }
}
