/*
 * Models a 3D line segment whose endpoints are kept both as serialized value holders (_A, _B) and
 * as the base class's _start/_end points. Every endpoint setter updates both copies and raises a
 * change notification named "A" or "B". The point setters go through FillVHV, while the *_V3
 * setters replace the holder itself. The class also supplies snapping aids (midpoint and line) and
 * a camera-facing construction plane.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Extensions;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Flat;
using QUADATO.Harness.Graphics.Geometrics.MetaGeometries;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Utils;
using System;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric {
    /// <summary>Simple line in 3D space, displayed as line between A point and B point</summary>
    [Serializable]
    [SerializedClass("g_line3")]
    public class Line3DGeometry : LineFlatGeometryFixed, IValueHolderSupport, IMetaCustomPlaneData, IMetaGeometryData {
        [Serialized("a")]
        protected ValueHolderLightVector _A = null;

        [Serialized("b")]
        protected ValueHolderLightVector _B = null;

        protected Line3DGeometry() : base() {
            // Registers the field "w" so that a stored ValueHolderLight value is applied to Width
            // when it is read back.
            InitializeRemovedFields();
        }

        public Line3DGeometry(Point3 a, Point3 b) : base(a,b) {
            this.FillVHV(a, null, ref _A);
            this.FillVHV(b, null, ref _B);
            InitializeRemovedFields();
        }

        void InitializeRemovedFields() {
            this.AddRemovedField("w", typeof(ValueHolderLight), (v) => this.Width = (float)(ValueHolderLight)v);
        }

        public Point3 A { get { return (Point3)_A; } set {
                this.FillVHV(value, null, ref _A);
                // Keeps the base segment start equal to A, so drawing and the A getter agree.
                _start = value; OnPropertyChanged("A");
            }
        }
        public Point3 B { get { return (Point3)_B; } set {
                this.FillVHV(value, null, ref _B);
                _end = value; OnPropertyChanged("B");
            }
        }

        /// <summary>
        /// Replaces the holder object itself rather than filling it, then derives _start by
        /// casting.
        /// </summary>
        public ValueHolderLightVector A_V3 { get { return _A; } set { _A = value; _start = (Point3)value; OnPropertyChanged("A"); } }
        public ValueHolderLightVector B_V3 { get { return _B; } set { _B = value; _end = (Point3)value; OnPropertyChanged("B"); } }

        public Point3 MiddlePoint => 0.5f * (A + B);

        public void SetPoints(Point3 a, Point3 b) { A = a; B = b; }

        public Dictionary<Plane, List<IMetaGeometry>> Geometries {
            get {
                var d = new Dictionary<Plane, List<IMetaGeometry>>(1);
                // Holds a single entry keyed by a plane built from Plane.Invalid, with the
                // midpoint and the full line.
                d[new Plane(Plane.Invalid)] = new List<IMetaGeometry>() {
                    new MetaPoint( (A+B)/2f ),
                    new MetaLine( A, B )
                };
                return d;
            }
        }

        /// <summary>
        /// Builds a plane through the mouse point with the camera vector as its normal, then
        /// projects A and B onto it.
        /// </summary>
        public Plane GetCustomPlane(Matrix4 nodeTransform, Point3 mouseWorldCoords, CameraBase camera) {
            Vector3 camVector = camera.AsVector();
            Plane plane = new Plane(mouseWorldCoords, camVector);
            Point3 a = Math3D.ProjectPointToPlane(A, plane);
            Point3 b = Math3D.ProjectPointToPlane(B, plane);
            // Builds a rotation from the projected segment direction to AsVector and applies it to
            // the camera vector; the resulting plane passes through the unprojected A.
            Matrix4 rot = Matrix4.FromRotation(new Vector3(a,b), AsVector);
            Vector3 pNormal = camVector.GetTransformed(rot);
            return new Plane(A, pNormal);
        }
    }
}
