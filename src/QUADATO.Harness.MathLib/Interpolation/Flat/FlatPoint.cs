using System;
using QUADATO.Harness.Common.Interfaces;

namespace QUADATO.Harness.MathLib.Interpolation.Flat
{
    /// <summary>
    /// A cross-section of a flat cable: center, orientation (path direction and normal of the
    /// flat side), width and height (thickness).
    /// </summary>
    [Serializable]
    public class FlatPoint : OrientedPoint, IIDentifiable
    {
        private string _id;
        private float _width;
        private float _height;
        private FoldType _type;

        [NonSerialized]
        private Point3[] _profile;

        /// <summary>Creates a point (for deserialisation).</summary>
        public FlatPoint()
        {
            _id = Guid.NewGuid().ToString();
        }

        /// <summary>Creates a plain flat point.</summary>
        public FlatPoint(Point3 coordinates, Vector3Pair orientation, float width, float height)
            : base(coordinates, orientation)
        {
            _id = Guid.NewGuid().ToString();
            _width = width;
            _height = height;
        }

        /// <summary>Unique identifier of the point.</summary>
        public string ID
        {
            get { return _id; }
        }

        /// <summary>Kind of the point.</summary>
        public virtual FoldType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>Position.</summary>
        public override Point3 Coordinates
        {
            get { return base.Coordinates; }
            set
            {
                base.Coordinates = value;
                OnChanged();
            }
        }

        /// <summary>Orientation.</summary>
        public override Vector3Pair Orientation
        {
            get { return base.Orientation; }
            set
            {
                base.Orientation = value;
                OnChanged();
            }
        }

        /// <summary>Width of the cable.</summary>
        public virtual float Width
        {
            get { return _width; }
            set
            {
                _width = value;
                OnChanged();
            }
        }

        /// <summary>Height (thickness) of the cable.</summary>
        public virtual float Height
        {
            get { return _height; }
            set
            {
                _height = value;
                OnChanged();
            }
        }

        /// <summary>Length of the cable from this point to the next one (0 while not computed).</summary>
        public double Length { get; set; }

        /// <summary>The four corners of the cross-section, in ring order.</summary>
        public Point3[] Profile
        {
            get
            {
                if (_profile == null)
                {
                    ComputeProfile();
                }
                return _profile;
            }
        }

        /// <summary>Computes the four corners of the cross-section.</summary>
        public void ComputeProfile()
        {
            Vector3 dir = Orientation.Direction.ToNormalized();
            Vector3 normal = Orthogonalize(Orientation.Normal, dir);
            Vector3 side = dir.CrossProduct(normal).ToNormalized() * (0.5f * Width);
            Vector3 up = normal * (0.5f * Height);
            Point3 c = Coordinates;
            _profile = new[] { c - side - up, c + side - up, c + side + up, c - side + up };
        }

        /// <summary>Length of the cable taken by the point itself (e.g. by a fold).</summary>
        public virtual double GetPointLenght()
        {
            return 0d;
        }

        /// <summary>A copy of the point with width and height multiplied by the given factors.</summary>
        public FlatPoint GetMagnifiedPoint(float widthCoef, float heightCoef)
        {
            return new FlatPoint(Coordinates, Orientation, Width * widthCoef, Height * heightCoef) { Type = Type };
        }

        /// <summary>A point at distance dist from this one towards throughPt, with this orientation and size.</summary>
        public override IPoint3 ComputeRelative(IPoint3 throughPt, float dist)
        {
            Vector3 dir = new Vector3(Coordinates, throughPt.Coordinates).ToNormalized();
            return new FlatPoint(Coordinates + dir * dist, Orientation, Width, Height) { Type = Type };
        }

        /// <summary>Called when position, orientation or size change.</summary>
        protected virtual void OnChanged()
        {
            _profile = null;
        }

        /// <summary>The point transformed by a matrix (a new plain flat point).</summary>
        public static FlatPoint operator *(Matrix4 m, FlatPoint p)
        {
            if (p == null)
            {
                return null;
            }
            Vector3Pair o = m * p.Orientation;
            o = new Vector3Pair(o.Direction.ToNormalized(), o.Normal.ToNormalized());
            return new FlatPoint(m * p.Coordinates, o, p.Width, p.Height) { Type = p.Type };
        }
    }
}
