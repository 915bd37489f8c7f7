using System;

namespace QUADATO.Harness.MathLib.Geometries
{
    /// <summary>
    /// Bounding sphere given by center and radius. An invalid sphere (negative radius)
    /// becomes the first sphere added to it.
    /// </summary>
    [Serializable]
    public struct Sphere
    {
        /// <summary>Center.</summary>
        public Point3 center;
        /// <summary>Radius.</summary>
        public float radius;

        /// <summary>Creates a sphere.</summary>
        public Sphere(Point3 center, float radius)
        {
            this.center = center;
            this.radius = radius;
        }

        /// <summary>An empty sphere.</summary>
        public static Sphere Invalid
        {
            get { return new Sphere(Point3.Invalid, -1f); }
        }

        /// <summary>True when the sphere has a center and a non-negative radius.</summary>
        public bool IsValid()
        {
            return radius >= 0f && center.IsValid();
        }

        /// <summary>Grows this sphere to the smallest sphere holding both spheres.</summary>
        public void Add(Sphere s)
        {
            if (!s.IsValid())
            {
                return;
            }
            if (!IsValid())
            {
                this = s;
                return;
            }
            Vector3 d = new Vector3(center, s.center);
            float dist = d.Length;
            if (dist + s.radius <= radius)
            {
                return;
            }
            if (dist + radius <= s.radius)
            {
                this = s;
                return;
            }
            float newRadius = 0.5f * (dist + radius + s.radius);
            center = center + d * ((newRadius - radius) / dist);
            radius = newRadius;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return "Sphere[" + center + ", " + radius + "]";
        }
    }
}
