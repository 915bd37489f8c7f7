using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.MathLib.Interpolation.Flat
{
    /// <summary>
    /// A control point of an interpolated flat cable: besides the cross-section it has the
    /// incoming and outgoing orientation, the fold type, tangent lengths (taus) and, for split
    /// points, the branches leaving it side by side. The interpolated points of the segment
    /// that starts here are cached in <see cref="Interpolated"/>.
    /// </summary>
    [Serializable]
    public class FlatControlPoint : FlatPoint
    {
        private Vector3Pair _orientationOut;
        private bool _hasOrientationOut;
        private float _tauIn;
        private float _tauOut;

        [NonSerialized]
        private List<FlatPoint> _interpolated;

        [NonSerialized]
        private Action<FlatControlPoint> _onDataModified;

        /// <summary>Creates a point (for deserialisation).</summary>
        public FlatControlPoint()
        {
            // Both constructors assign SplitInfo and FoldInfo, so code outside the Type setter can
            // use them without a null check.
            SplitInfo = new SplitPointInfo(this);
            FoldInfo = new FoldPointInfo();
        }

        /// <summary>Creates a control point.</summary>
        public FlatControlPoint(FoldType type, Point3 center, Vector3Pair orientationIn, float width, float height)
            : base(center, orientationIn, width, height)
        {
            SplitInfo = new SplitPointInfo(this);
            // FoldInfo must exist before Type is set; otherwise the fold direction from the type
            // would be skipped.
            FoldInfo = new FoldPointInfo();
            Type = type;
        }

        /// <summary>Fold data of the point.</summary>
        public FoldPointInfo FoldInfo { get; private set; }

        /// <summary>Branches leaving a split point.</summary>
        public SplitPointInfo SplitInfo { get; private set; }

        /// <summary>Kind of the point; a fold type also sets the fold direction.</summary>
        public override FoldType Type
        {
            get { return base.Type; }
            set
            {
                base.Type = value;
                // The null check covers a Type assignment made before FoldInfo is assigned.
                // Non-fold types leave BendUp unchanged.
                if (FoldInfo != null && (value == FoldType.SingleFoldUp || value == FoldType.DoubleFoldUp))
                {
                    FoldInfo.BendUp = true;
                }
                else if (FoldInfo != null && (value == FoldType.SingleFoldDown || value == FoldType.DoubleFoldDown))
                {
                    FoldInfo.BendUp = false;
                }
                OnChanged();
            }
        }

        /// <summary>Orientation of the incoming part (same as <see cref="OrientedPoint.Orientation"/>).</summary>
        public Vector3Pair OrientationIn
        {
            get { return Orientation; }
            set { Orientation = value; }
        }

        /// <summary>Orientation of the outgoing part (the incoming one until set).</summary>
        public Vector3Pair OrientationOut
        {
            // Until first set, this follows OrientationIn, including later changes to it. Once
            // set, it never goes back to following it.
            get { return _hasOrientationOut ? _orientationOut : Orientation; }
            set
            {
                _orientationOut = value;
                _hasOrientationOut = true;
                OnChanged();
            }
        }

        /// <summary>Tangent length at the incoming side.</summary>
        public float TauIn
        {
            get { return _tauIn; }
            set
            {
                _tauIn = value;
                OnChanged();
            }
        }

        /// <summary>Tangent length at the outgoing side.</summary>
        public float TauOut
        {
            get { return _tauOut; }
            set
            {
                _tauOut = value;
                OnChanged();
            }
        }

        /// <summary>Interpolated points of the segment starting here (null until computed).</summary>
        public List<FlatPoint> Interpolated
        {
            get { return _interpolated; }
            set { _interpolated = value; }
        }

        /// <summary>True when the segment starting here must be interpolated again; setting true drops the cache.</summary>
        public bool Dirty
        {
            // Setting false does nothing. Only a recomputation, which assigns Interpolated, clears
            // the flag. Setting true also resets Length to 0.
            get { return _interpolated == null; }
            set
            {
                if (value)
                {
                    _interpolated = null;
                    Length = 0d;
                }
            }
        }

        /// <summary>Called after the data of the point changed.</summary>
        public Action<FlatControlPoint> OnDataModified
        {
            get { return _onDataModified; }
            set { _onDataModified = value; }
        }

        /// <summary>True for single folds.</summary>
        public bool IsSingleFolded
        {
            get { return Type == FoldType.SingleFoldUp || Type == FoldType.SingleFoldDown; }
        }

        /// <summary>True for double folds.</summary>
        public bool IsDoubleFolded
        {
            get { return Type == FoldType.DoubleFoldUp || Type == FoldType.DoubleFoldDown; }
        }

        /// <summary>True for single and double folds.</summary>
        public bool IsFolded
        {
            get { return IsSingleFolded || IsDoubleFolded; }
        }

        /// <summary>True when branches leave the point side by side.</summary>
        public bool IsSplitPoint
        {
            // FixPoint also counts as a split point.
            get { return Type == FoldType.Split || Type == FoldType.Fork || Type == FoldType.FixPoint; }
        }

        /// <summary>Length taken by the fold: the way through the point from the incoming to the outgoing side.</summary>
        public override double GetPointLenght()
        {
            // The in-trajectory comes first, so the length includes the step from its last point
            // to the first point of the out-trajectory.
            IEnumerable<FlatPoint> way = InterpolatorBase.SimpleInterpolator.GetPointTrajectoryIn(this)
                .Concat(InterpolatorBase.SimpleInterpolator.GetPointTrajectoryOut(this));
            return Lists.Point3List.ComputeLength(way);
        }

        /// <summary>Drops the cached interpolation and tells the listener.</summary>
        protected override void OnChanged()
        {
            base.OnChanged();
            // The cache is cleared before the listener runs, so inside the callback Dirty is
            // already true.
            _interpolated = null;
            _onDataModified?.Invoke(this);
        }

        /// <summary>Fold data of a control point.</summary>
        [Serializable]
        public class FoldPointInfo
        {
            /// <summary>True when the outgoing part lies on the normal side of the incoming one.</summary>
            public bool BendUp { get; set; }
        }

        /// <summary>
        /// The branches at a split point: for each branch its width, its offset from the point's
        /// center along the width axis, and whether it is the incoming branch.
        /// </summary>
        [Serializable]
        public class SplitPointInfo
        {
            private readonly FlatControlPoint _owner;
            private readonly Dictionary<string, BranchInfo> _branches = new Dictionary<string, BranchInfo>();

            /// <summary>
            /// Not serialized: this is null after deserialization and is rebuilt on demand by
            /// GetBranchPoint.
            /// </summary>
            [NonSerialized]
            private Dictionary<string, FlatControlPoint> _branchPoints;

            /// <summary>Creates the split data of a point.</summary>
            public SplitPointInfo(FlatControlPoint owner)
            {
                _owner = owner;
            }

            /// <summary>The data of a branch (null when unknown); setting null removes the branch.</summary>
            public BranchInfo this[string branch]
            {
                get
                {
                    BranchInfo bi;
                    // A null key yields null here instead of the exception Dictionary would throw.
                    return branch != null && _branches.TryGetValue(branch, out bi) ? bi : null;
                }
                set
                {
                    if (branch == null)
                    {
                        // A null branch ID is silently ignored.
                        return;
                    }
                    if (value == null)
                    {
                        _branches.Remove(branch);
                    }
                    else
                    {
                        _branches[branch] = value;
                    }
                    // Any change to a branch drops its cached branch point.
                    _branchPoints?.Remove(branch);
                }
            }

            /// <summary>IDs of all branches at the point.</summary>
            public IEnumerable<string> GetBranchIDs()
            {
                // Returns a copy, so branches may be added or removed while the caller iterates.
                return _branches.Keys.ToList();
            }

            /// <summary>The outgoing branches with their IDs.</summary>
            public IEnumerable<Tuple<BranchInfo, string>> OutBranches
            {
                get { return _branches.Where(kv => !kv.Value.IsInputBranch).Select(kv => Tuple.Create(kv.Value, kv.Key)).ToList(); }
            }

            /// <summary>
            /// The point as seen from a branch: moved by the branch offset along the width axis and
            /// with the branch width. The same object is returned for the same branch until the
            /// branch data changes.
            /// </summary>
            public FlatControlPoint GetBranchPoint(string branch)
            {
                BranchInfo bi = this[branch];
                if (bi == null)
                {
                    // For an unknown branch the owner itself is returned, not a copy; changes to
                    // it change the owner.
                    return _owner;
                }
                if (_branchPoints == null)
                {
                    _branchPoints = new Dictionary<string, FlatControlPoint>();
                }
                FlatControlPoint bp;
                // Owner changes do not clear this cache, and BranchInfo is mutable. So the cached
                // point is reused only while every input it was built from still matches.
                if (_branchPoints.TryGetValue(branch, out bp) && bp.Width == bi.Width
                    && bp.Coordinates == OffsetCenter(bi.Offset)
                    && bp.Height == _owner.Height && bp.TauIn == _owner.TauIn && bp.TauOut == _owner.TauOut
                    && bp.OrientationIn.Equals(_owner.OrientationIn) && bp.OrientationOut.Equals(_owner.OrientationOut))
                {
                    return bp;
                }
                // Always created as Plain with no branches. Setting OrientationOut fixes the
                // out-orientation even when the owner's still follows its in-orientation.
                bp = new FlatControlPoint(FoldType.Plain, OffsetCenter(bi.Offset), _owner.OrientationIn, bi.Width, _owner.Height)
                {
                    OrientationOut = _owner.OrientationOut,
                    TauIn = _owner.TauIn,
                    TauOut = _owner.TauOut
                };
                _branchPoints[branch] = bp;
                return bp;
            }

            private Point3 OffsetCenter(float offset)
            {
                Vector3Pair o = _owner.OrientationOut;
                // The width axis is Direction × Normal, taken from the out-orientation. For
                // example, Direction (1,0,0) and Normal (0,0,1) give side (0,-1,0), so an offset
                // of 2 moves the center by (0,-2,0).
                Vector3 side = o.Direction.CrossProduct(o.Normal).ToNormalized();
                return _owner.Coordinates + side * offset;
            }

            /// <summary>Width, offset and direction of one branch at a split point.</summary>
            [Serializable]
            public class BranchInfo
            {
                /// <summary>Creates the data of a branch.</summary>
                public BranchInfo(float width, float offset, bool isInputBranch)
                {
                    Width = width;
                    Offset = offset;
                    IsInputBranch = isInputBranch;
                }

                /// <summary>Width of the branch.</summary>
                public float Width { get; set; }

                /// <summary>Offset of the branch center from the point center along the width axis.</summary>
                public float Offset { get; set; }

                /// <summary>True for the branch that comes into the point.</summary>
                public bool IsInputBranch { get; set; }
            }
        }
    }
}
