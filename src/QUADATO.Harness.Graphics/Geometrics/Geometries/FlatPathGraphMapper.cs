/*
 * Two mappers hand out per-branch point sets for flat path graphs: one over plain flat points and
 * one over control points. Each mapper builds a branch's point set on first request and caches it
 * in `_branch2Pt`. If a branch has no entry in `_branchInfo`, a default `BranchInfo` is created
 * and stored there before the point set is built.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib.Interpolation.Flat;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries
{
    [Serializable, SerializedClassAttribute("g_fpath_map")]
    public class FlatPathGraphMapper : FlatPathGraphMapperBase<FlatPoint, FlatPathGraphNode, FlatPathGraphEdge, FlatPathGraph>
    {
        /// <summary>
        /// Returns the cached point set for `branch`. On the first request it builds that set from
        /// `GetBranchPoints_Inner` and wraps it in `BranchPoints`; every later call returns that
        /// same object without rebuilding it.
        /// </summary>
        public override BranchPointsBase GetBranchPoints(string branch)
        {
            if (!_branch2Pt.TryGetValue(branch, out BranchPointsBase branchPoints))
            {

                // A branch with no recorded info gets a default `BranchInfo` with arguments 1, 1,
                // 2. The default is written back so later lookups see it.
                if (!_branchInfo.TryGetValue(branch, out BranchInfo info))
                {
                    info = new BranchInfo(branch, 1, 1, 2);
                    _branchInfo[branch] = info;
                }

                branchPoints = new BranchPoints(info, GetBranchPoints_Inner(branch));
                // `Add` cannot meet an existing key here, because this line runs only after
                // `TryGetValue` has missed.
                _branch2Pt.Add(branch, branchPoints);
            }
            return branchPoints;
        }
    }


    [Serializable, SerializedClassAttribute("g_fpath_map_I")]
    public class FlatPathGraphMapperInt : FlatPathGraphMapperBase<FlatControlPoint, FlatPathGraphNodeInt, FlatPathGraphEdgeInt, FlatPathGraphInt>
    {
        /// <summary>
        /// Same caching flow as the plain mapper, but it wraps the points in `BranchControlPoints`.
        /// </summary>
        public override BranchPointsBase GetBranchPoints(string branch)
        {
            if (!_branch2Pt.TryGetValue(branch, out BranchPointsBase branchPoints))
            {

                if (!_branchInfo.TryGetValue(branch, out BranchInfo info))
                {
                    // The default `BranchInfo` for this mapper uses 0, 0, 0, not the 1, 1, 2 of
                    // the plain mapper.
                    info = new BranchInfo(branch, 0, 0, 0);
                    _branchInfo[branch] = info;
                }

                branchPoints = new BranchControlPoints(info, GetBranchPoints_Inner(branch));
                _branch2Pt.Add(branch, branchPoints);
            }
            return branchPoints;
        }
    }
}
