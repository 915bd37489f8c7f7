/*
 * Defines branching flat paths whose points are kept in a serialized graph mapper. The non-generic
 * base gives callers a type-free API for branches, sizing and clearing. The generic layer stores
 * every point in the mapper made by the subclass's CreateMapInstance and sends all edits through
 * it. Each edit then hooks or unhooks the point through the virtual AttachEvent/DetachEvent and
 * raises a property change whose text describes the edit. Branch sizing writes a width either into
 * a split point's per-branch info or into the point itself, and then records the BranchInfo in the
 * mapper.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib.Interpolation.Flat;
using QUADATO.Harness.MathLib.Lists;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric
{
    public abstract class FlatPathBase : Geometry
    {
        protected FlatPathBase() : base(true)
        {
        }

        public abstract IEnumerable<string> GetBranches();
        public abstract IEnumerable<BranchInfo> GetBranchInfos();
        public abstract void ClearAllPoints();
        public abstract void SetAllPointsDirty();
        public abstract void SetBranchSize(BranchInfo branch, float width, float height = -1f);

        public abstract BranchPointsBase GetBranchPoints(string branch);

        public abstract void RemoveBranch(string id);
    }

    public abstract class FlatPathBase<T> : FlatPathBase where T : FlatPoint
    {
        [SerializedAttribute("mapper")]
        protected FlatPathGraphMapperBase<T> _map;

        protected abstract FlatPathGraphMapperBase<T> CreateMapInstance();
        protected abstract double GetDistance(FlatPoint p1, FlatPoint p2);

        protected FlatPathBase() : base()
        {
            // This virtual call runs from the base constructor, before the derived constructor
            // body, so an override must not depend on state that body sets.
            _map = CreateMapInstance();
        }

        /// <summary>
        /// precedingPt may be null. Then only fpoint is hooked and the change message reads "none"
        /// for the predecessor; the mapper gets no successor (default(T)).
        /// </summary>
        public void AddPointAfter(T precedingPt, T fpoint, string branch)
        {
            _map.InsertPoint(precedingPt, fpoint, default(T), branch);

            var pt = precedingPt as FlatControlPoint;

            // When a point is appended right after a split point, that branch gets split info if
            // it has none yet. The info uses the new point's width, offset 0 and is marked as not
            // the input branch.
            if (pt != null && pt.Type == FoldType.Split && pt.SplitInfo[branch] == null)
            {
                pt.SplitInfo[branch] = new FlatControlPoint.SplitPointInfo.BranchInfo(fpoint.Width, 0f, false);
            }

            if (precedingPt != null)
            {
                // The predecessor is hooked again; the shown override assigns the handler rather
                // than adding one, so repeating this does not stack hooks.
                AttachEvent(precedingPt);
            }

            AttachEvent(fpoint);
            RaisePropertyChanged("Add FlatPoint [{0}] after [{1}] - branch [{2}]".FormatMe(
                            fpoint.ID, precedingPt != null ? precedingPt.ID : "none", branch ?? "none"));
        }

        public void InsertPoint(string branch, int index, T fpoint)
        {
            var ptList = _map.GetBranchPoints(branch).OfType<T>().ToList();

            // index picks the neighbours in the branch's current point list. With 3 points, index
            // 0 puts fpoint before the first, index 3 appends after the last, and index 1 puts it
            // between points 0 and 1. On an empty branch, index 0 takes the first case with no
            // successor.
            if (index == 0)
            {
                _map.InsertPoint(null, fpoint, (ptList.Count > 0 ? ptList[0] : default(T)), branch);

            }
            else if (index == ptList.Count)
            {
                _map.InsertPoint(ptList[ptList.Count - 1], fpoint, default(T), branch);

            }
            else
            {
                // Any other index must satisfy 0 < index < Count, since both ptList[index - 1] and
                // ptList[index] are read next.
                QUADATO.Harness.Common.RedPillMod.Assert(ptList.Count > index && !(index < 0), "dev.user1", "Trying to add new control point on invalid index. ", true, false, false);
                _map.InsertPoint(ptList[index - 1], fpoint, ptList[index], branch);
            }

            AttachEvent(fpoint);
            RaisePropertyChanged("Insert FlatPoint [{0}] to branch [{1}] index {2}".FormatMe(
                            fpoint.ID, branch ?? "none", index));
        }

        public void RemovePoint(T fpoint)
        {
            // The handler is cleared before removal, so the removed point no longer reports
            // changes to this path.
            DetachEvent(fpoint);
            _map.RemovePoint(fpoint);
            RaisePropertyChanged("Removed FlatPoint [{0}]".FormatMe(
                            fpoint.ID));
        }

        public override IEnumerable<string> GetBranches()
        {
            return _map.GetBranches();
        }

        public override IEnumerable<BranchInfo> GetBranchInfos()
        {
            return _map.GetBranchInfos();
        }

        public override BranchPointsBase GetBranchPoints(string branch)
        {
            return _map.GetBranchPoints(branch);
        }

        public override void ClearAllPoints()
        {
            _map.Clear();
        }

        public override void SetBranchSize(BranchInfo branch, float width, float height = -1f)
        {
            // Every point but the last is sized with isLastPoint false. The last one gets true,
            // which only matters for a split point with no info for this branch: its new entry is
            // marked as the input branch.
            var pointArr = GetBranchPoints(branch.ID).OfType<T>().ToArray();

            for (int i = 0; i < pointArr.Length - 1; ++i)
            {
                SetPointSize(pointArr[i], branch.ID, width, height);
            }
            if (pointArr.Length > 0)
            {
                SetPointSize(pointArr[pointArr.Length - 1], branch.ID, width, height, true);
            }

            // The branch's BranchInfo is stored after the points are resized; AfterDeserialize
            // checks that the mapper holds at least one.
            AddBranchInfo(branch);
        }

        public void AddBranchInfo(BranchInfo branch)
        {
            _map.AddBranchInfo(branch);
        }

        public override void RemoveBranch(string id)
        {
            _map.RemoveBranch(id);
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();
            // After loading, a path without any BranchInfo only triggers this assertion; the
            // object is still used.
            QUADATO.Harness.Common.RedPillMod.Assert(_map.HasAnyBranchInfo, "dev.user2", "FlatCable does not have BranchInfo, delete and create cable again", false, false, false);
        }

        protected virtual void AttachEvent(T fp) { }
        protected virtual void DetachEvent(T fp) { }

        /// <summary>
        /// Sums GetDistance over consecutive pairs. For points A, B, C it returns d(A,B) + d(B,C);
        /// an empty or one-point sequence gives 0.
        /// </summary>
        private double GetBranchLen(IEnumerable<FlatPoint> pts)
        {
            double ret = 0;

            var last = pts.FirstOrDefault();

            foreach (var crt in pts.Skip(1))
            {
                ret += GetDistance(last, crt);
                last = crt;
            }
            return ret;
        }

        private void SetPointSize(T fp, string branch, float w, float h, bool isLastPoint = false)
        {
            // A split point keeps one width per branch in SplitInfo instead of in Width. An
            // existing entry keeps its offset and input flag; a new one gets offset 0 and takes
            // its input flag from isLastPoint.
            if (fp.Type == FoldType.Split)
            {
                // Going through object is how C# lets a generic T be cast to a concrete class; it
                // throws if a split point is not a FlatControlPoint.
                var flatC = (FlatControlPoint)(object)fp;
                var s = flatC.SplitInfo[branch];
                if (s != null)
                {
                    s = new QUADATO.Harness.MathLib.Interpolation.Flat.FlatControlPoint.SplitPointInfo.BranchInfo(w, s.Offset, s.IsInputBranch);
                }
                else
                {
                    s = new QUADATO.Harness.MathLib.Interpolation.Flat.FlatControlPoint.SplitPointInfo.BranchInfo(w, 0f, isLastPoint);
                }
                flatC.SplitInfo[branch] = s;
            }
            else
            {
                fp.Width = w;
            }
            // Height is written only when positive, so the default of -1 leaves each point's
            // height unchanged.
            if (h > 0)
            {
                fp.Height = h;
            }
        }

    }
}
