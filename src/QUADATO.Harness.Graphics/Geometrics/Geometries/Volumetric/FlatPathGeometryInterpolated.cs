/*
 * A flat path made of FlatControlPoint, backed by an interpolating mapper. It changes a point's
 * fold type under rules about its neighbours and recomputes the point's in and out orientations
 * from the points on either side. Each point carries an OnDataModified callback, set here and
 * restored after loading. When a point changes, the callback clears the Interpolated data of the
 * points before it and raises a property change.
 */
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Interpolation.Flat;
using QUADATO.Harness.MathLib.Lists;
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using Vector3 = QUADATO.Harness.MathLib.Vector3;
using Vector3Pair = QUADATO.Harness.MathLib.Vector3Pair;
using QUADATO.Harness.MathLib.Interpolation;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric
{
    [Serializable]
    [SerializedClass("g_fpathInt")]
    public class FlatPathGeometryInterpolated : FlatPathBase<FlatControlPoint>
    {
        public FlatPathGeometryInterpolated()
        {
        }

        public bool ChangePointType(FlatControlPoint pt, FoldType toType, bool force = false)
        {
            // force skips the CanChangeFoldType rules entirely.
            if (!force && !CanChangeFoldType(pt, toType))
            {
                return false;
            }
            FlatControlPoint[] aroundPoints = this.GetPointsAround(pt);
            // This takes the first branch that contains pt, in GetBranches order; a point shared
            // by several branches gets split info only for that one.
            string text = this.GetBranches().FirstOrDefault((string b) => this.GetBranchPoints(b).Contains(pt));
            pt.Type = toType;
            if (toType == FoldType.Split)
            {
                // A point that becomes a split records its current width for its own branch, with
                // offset 0, as the input branch.
                pt.SplitInfo[text] = new FlatControlPoint.SplitPointInfo.BranchInfo(pt.Width, 0f, true);
            }
            Vector3Pair vector = default(Vector3Pair);
            Vector3Pair vector2 = default(Vector3Pair);
            // Orientations are recomputed only when pt has both a predecessor and a successor.
            // Otherwise the old OrientationIn/OrientationOut stay. Casting to object makes these
            // plain reference null checks.
            if ((object)aroundPoints[0] != null && (object)aroundPoints[1] != null && (object)aroundPoints[2] != null)
            {
                FlatUtils.ComputeOrientations(toType, new Vector3(aroundPoints[0].Coordinates, aroundPoints[1].Coordinates), new Vector3(aroundPoints[1].Coordinates, aroundPoints[2].Coordinates), ref vector, ref vector2);
                pt.OrientationIn = vector;
                pt.OrientationOut = vector2;
            }
            return true;
        }

        /// <summary>
        /// Returns [first preceding point, pt, first successive point]; either neighbour is null
        /// when none exists.
        /// </summary>
        public FlatControlPoint[] GetPointsAround(FlatControlPoint pt)
        {
            return new FlatControlPoint[]
            {
                this._map.GetPrecedingPoints(pt, null).FirstOrDefault<FlatControlPoint>(),
                pt,
                this._map.GetSuccessivePoints(pt, null).FirstOrDefault<FlatControlPoint>()
            };
        }

        protected override FlatPathGraphMapperBase<FlatControlPoint> CreateMapInstance()
        {
            return new FlatPathGraphMapperInt();
        }

        public override void SetAllPointsDirty()
        {
            foreach (FlatControlPoint flatControlPoint in this._map.GetAllPoints())
            {
                flatControlPoint.Dirty = true;
            }
        }

        protected override double GetDistance(FlatPoint p1, FlatPoint p2)
        {
            // The result depends only on p1: it is the length of p1's Interpolated point list.
            return Point3List.ComputeLength(((FlatControlPoint)p1).Interpolated);
        }

        public override void AfterDeserialize()
        {
            // Handlers are set only through AttachEvent, so loaded points are hooked here before
            // the base class runs its branch-info assertion.
            this.AttachEvents();
            base.AfterDeserialize();
        }

        private void AttachEvents()
        {
            this.GetAllControlPoints().ForEach(delegate (FlatControlPoint fp) { this.AttachEvent(fp); });
        }

        protected override void AttachEvent(FlatControlPoint fp)
        {
            // The handler is assigned, replacing any previous one, so a point reports to only one
            // path at a time.
            fp.OnDataModified = new Action<FlatControlPoint>(this.FlatControlPointModified);
        }

        private void DetachEvents()
        {
            this.GetAllControlPoints().OfType<FlatControlPoint>().ForEach(delegate (FlatControlPoint fp) { this.DetachEvent(fp); });
        }

        protected override void DetachEvent(FlatControlPoint fp)
        {
            fp.OnDataModified = null;
        }

        private void FlatControlPointModified(FlatControlPoint fp)
        {
            // Interpolated is cleared on every point that precedes the modified one.
            this._map.GetPrecedingPoints(fp, null).ForEach(delegate (FlatControlPoint pfp) { pfp.Interpolated = null; });
            base.RaisePropertyChanged("FlatPoint [{0}]".FormatMe(fp.ID));
        }

        private IEnumerable<FlatControlPoint> GetAllControlPoints()
        {
            // Distinct keeps a point that belongs to several branches from being listed once per
            // branch.
            return GetBranches().SelectMany(b => (GetBranchPoints(b))).OfType<FlatControlPoint>().Distinct<FlatControlPoint>();
        }

        /// <summary>
        /// Examples: Edge to Split is allowed, any other type to Split is refused, and any change
        /// to or from Special is refused.
        /// </summary>
        private bool CanChangeFoldType(FlatControlPoint fp, FoldType toType)
        {
            if (fp.Type == toType)
            {
                return true;
            }
            if (fp.Type == FoldType.Special || toType == FoldType.Special)
            {
                return false;
            }
            if (fp.Type == FoldType.Split)
            {
                // A split point may change type only when exactly one point precedes it and at
                // most one follows it.
                return this._map.GetPrecedingPoints(fp, null).CountIs(1) && !this._map.GetSuccessivePoints(fp, null).CountAtLeast(2);
            }
            return toType != FoldType.Split || fp.Type == FoldType.Edge;
        }
    }
}
