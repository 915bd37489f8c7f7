/*
 * A geometry made of one array of triangle-strip vertices; replacing the array raises a "vertices"
 * change.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric
{
    [Serializable]
    [SerializedClass("g_tStrip")]
    public class TriangleStripGeometry : Geometry
    {
        Point3[] _vertices;

        public TriangleStripGeometry() : base(true) { }

        public TriangleStripGeometry(IEnumerable<Point3> vertices) : this()
        {
            // ToArray copies the input sequence, so later changes to the caller's collection are
            // not seen.
            _vertices = vertices.ToArray();
        }

        /// <summary>
        /// The getter returns the stored array itself; editing its elements raises no change.
        /// </summary>
        public Point3[] Vertices
        {
            get
            {
                return _vertices;
            }
            set
            {
                _vertices = value;
                OnPropertyChanged("vertices");
            }
        }
    }
}
