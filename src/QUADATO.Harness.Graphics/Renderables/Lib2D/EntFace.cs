/*
 * A face entity stored as a serializable list of vertices; Create draws those vertices in order as
 * one polyline through the shared GraphicsLibrary, and TransformBy replaces the list with a
 * transformed copy.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable]
    [SerializedClass("e_face")]
    public class EntFace : BaseEntity
    {
        [Serialized("vert")]
        protected Point3List _vertices;

        public EntFace()
        {
            // Both constructors reach this line, so every face carries the Face entity type.
            _type = EntityType.Face;
        }
        public EntFace(IEnumerable<Point3> vertices)
            : this()
        {
            _vertices = vertices.ToPoint3List();
        }
        public override void Create()
        {
            GraphicsLibrary.Instance.InsertPolyline(_vertices.ToArray());
        }
        public override void TransformBy(Matrix4 m)
        {
            _vertices = _vertices.ToTransformed(m);
        }
    }
}
