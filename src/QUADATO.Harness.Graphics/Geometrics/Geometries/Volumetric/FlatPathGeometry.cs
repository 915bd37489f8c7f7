/*
 * Defines a serializable path geometry of flat points that gives its FlatPathBase base a
 * FlatPathGraphMapper and a point-to-point distance, and does nothing when points are marked
 * dirty.
 */
using System;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Common;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib.Interpolation.Flat;
using QUADATO.Harness.Graphics.Geometrics.MetaGeometries;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric
{
    [Serializable]
    [SerializedClass("g_fpath")]
    public class FlatPathGeometry : FlatPathBase<FlatPoint>
    {
        public FlatPathGeometry() : base() { }

        /// <summary>
        /// Each call returns a new FlatPathGraphMapper instance.
        /// </summary>
        protected override FlatPathGraphMapperBase<FlatPoint> CreateMapInstance() { return new FlatPathGraphMapper(); }

        public override void SetAllPointsDirty() { }

        #region MathLib Interpolation Path method overrides
        /// <summary>
        /// The distance is computed by Math3D.DistanceD on the two points' Coordinates.
        /// </summary>
        protected override double GetDistance(FlatPoint p1, FlatPoint p2) { return Math3D.DistanceD(p1.Coordinates, p2.Coordinates); }
        #endregion

    }
}
