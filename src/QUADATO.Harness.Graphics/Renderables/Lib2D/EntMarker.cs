/*
 * Stores a single point marker and maps it to the graphics layer. Create inserts it into the
 * GraphicsLibrary singleton, and ToGeometry builds a zoomable marker sized by the renderer's
 * Width. FlipPoints and TransformBy move the one stored position.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Flat;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Workdesk;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using System;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    /// <summary>
    /// A point marker entity.
    /// </summary>
    [Serializable, SerializedClass("e_mrkr")]
    public class EntMarker : BaseEntity
    {
        [Serialized("p")]
        protected MathLib.Point3 _pos;
        public EntMarker() { _type = EntityType.Marker; }
        public EntMarker(Point3 pos, float size) : this()  { this._pos = pos;  }
        public override void Create() => GraphicsLibrary.Instance.InsertMarker(_pos);
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            // The point is wrapped in a one-element array because Utils.FlipPoints works on arrays
            // in place.
            var p = new Point3[] { _pos };
            Utils.FlipPoints(flip, center, p);
            _pos = p[0];
        }
        public override Point3List CreateKeyPoints() => new Point3List(new Point3[] { _pos });
        public override void TransformBy(Matrix4 m) => _pos = m * _pos;

        /// <summary>
        /// Returns null unless the renderer is an R3DImportedVectorSubSymbolGraphics, which
        /// supplies the marker width.
        /// </summary>
        public override Geometry ToGeometry(IImportedVectorSubSymbol rnd)
        {
            FlatGeometry geo = null;
            if (rnd is R3DImportedVectorSubSymbolGraphics sr)
            {
                geo = new MarkerFlatGeometryZoomable(_pos, sr.Width);
            }
            return geo;
        }
    }
}
