/*
 * Defines a window annotation backed by a single WindowAnnotationGeometry, created lazily or taken
 * from the scene node by exact type. The properties expose the geometry's line and border widths,
 * its target point and its local bounding box. The constructor passes a null bump texture to the
 * annotation's style.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using Box = QUADATO.Harness.MathLib.Geometries.Box;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [Serializable]
    [SerializedClass("r3_wnd_annotation")]
    public class R3DWindowAnnotation : R3DAnnotation
    {
        public R3DWindowAnnotation(string text, Point3 position, IRenderableParams param)
            : base(text, position, param)
        {
            Style.ChangeBumpTexture(null, false);
        }

        protected override IEnumerable<Geometry> CreateGeometries()
        {
            if (_geometry == null)
                _geometry = new WindowAnnotationGeometry();
            yield return _geometry;
        }

        protected override void SetUpGeometries()
        {
            if (_geometry != null)
                return;

            // Only a geometry of exactly this type is taken; if none is attached, _geometry stays
            // null and the properties below cannot be used.
            _geometry = _SceneNode.Geometries.ExactType<WindowAnnotationGeometry>().FirstOrDefault();
        }

        public int LineWidth
        {
            get { return _geometry.LineWidth; }
            set { _geometry.LineWidth = value; }
        }

        public int BorderWidth
        {
            get { return _geometry.EdgeWidth; }
            // BorderWidth is this class's name for the geometry's EdgeWidth.
            set { _geometry.EdgeWidth = value; }
        }

        public Point3 Target
        {
            get => _geometry.Target;
            set => _geometry.Target = value;
        }

        public Box BoundingBoxLocalAnnotation
        {
            get { return ((WindowAnnotationGeometry)_geometry).BoundingBox; }
        }
    }
}
