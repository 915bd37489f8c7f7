// Stands in for the HOOPS renderer plug-in (QUADATO.Harness.Graphics.Hoops.dll), which is not rebuilt.
using System;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Hoops
{
    /// <summary>
    /// Orthographic projection of a camera into a picture of the given size in pixels.
    /// Window coordinates run from -1 to 1 across the picture, y upwards; pixels from the top left corner, y downwards.
    /// </summary>
    public class HoopsProjection
    {
        private readonly Point3 _target;
        private readonly Vector3 _dir;
        private readonly Vector3 _up;
        private readonly Vector3 _right;
        private readonly float _scale;
        private readonly float _halfW;
        private readonly float _halfH;

        /// <summary>Sets up the projection of the camera into a picture of width x height pixels.</summary>
        public HoopsProjection(CameraBase cam, int width, int height)
        {
            _halfW = Math.Max(1, width) / 2f;
            _halfH = Math.Max(1, height) / 2f;
            _target = cam.Target.IsValid() ? cam.Target : Point3.Zero;
            _dir = cam.AsVector();
            if (_dir.IsZero() || !_dir.IsValid())
            {
                _dir = Vector3.NegativeUnitZ;
            }
            Vector3 up = cam.Up.IsValid() && !cam.Up.IsZero() ? cam.Up : Vector3.UnitY;
            up = up - _dir * _dir.DotProduct(up);
            if (up.LengthSquared < 1e-12f)
            {
                up = Math.Abs(_dir.y) < 0.9f ? Vector3.UnitY : Vector3.UnitZ;
                up = up - _dir * _dir.DotProduct(up);
            }
            _up = up.ToNormalized();
            _right = _dir.CrossProduct(_up).ToNormalized();
            float w = cam.Width > 0f ? cam.Width : 1f;
            float h = cam.Height > 0f ? cam.Height : 1f;
            // The whole field fits into the picture.
            _scale = Math.Min(2f * _halfW / w, 2f * _halfH / h);
        }

        /// <summary>Pixels per world unit.</summary>
        public float Scale => _scale;

        /// <summary>Viewing direction.</summary>
        public Vector3 Direction => _dir;

        /// <summary>Right direction of the picture in the world.</summary>
        public Vector3 Right => _right;

        /// <summary>Up direction of the picture in the world.</summary>
        public Vector3 Up => _up;

        /// <summary>World point to pixel; z is the depth along the viewing direction.</summary>
        public Point3 WorldToPixel(Point3 p)
        {
            Vector3 d = new Vector3(_target, p);
            return new Point3(_halfW + d.DotProduct(_right) * _scale, _halfH - d.DotProduct(_up) * _scale, d.DotProduct(_dir));
        }

        /// <summary>Pixel to world point on the plane through the target facing the camera.</summary>
        public Point3 PixelToWorld(Point3 px)
        {
            float u = (px.x - _halfW) / _scale;
            float v = (_halfH - px.y) / _scale;
            return _target + _right * u + _up * v;
        }

        /// <summary>Pixel to the point where its viewing ray meets the plane.</summary>
        public Point3 PixelToWorld(Point3 px, Plane plane)
        {
            return plane.Intersect(new Ray(PixelToWorld(px), _dir));
        }

        /// <summary>Pixel to the point of the ray nearest to its viewing ray.</summary>
        public Point3 PixelToWorld(Point3 px, Ray ray)
        {
            // Closest points of the lines p + t * dir (viewing ray) and o + s * d (given ray).
            Point3 p = PixelToWorld(px);
            Vector3 d = ray.Direction;
            Vector3 w0 = new Vector3(ray.Origin, p);
            float a = _dir.DotProduct(_dir), b = _dir.DotProduct(d), c = d.DotProduct(d);
            float dw = _dir.DotProduct(w0), ew = d.DotProduct(w0);
            float denom = a * c - b * b;
            if (Math.Abs(denom) < 1e-9f)
            {
                return ray.Origin;
            }
            float s = (a * ew - b * dw) / denom;
            return ray.Origin + d * s;
        }

        /// <summary>Pixel to window coordinates.</summary>
        public Point3 PixelToWindow(Point3 px)
        {
            return new Point3((px.x - _halfW) / _halfW, (_halfH - px.y) / _halfH, px.z);
        }

        /// <summary>Window coordinates to pixel.</summary>
        public Point3 WindowToPixel(Point3 win)
        {
            return new Point3(_halfW + win.x * _halfW, _halfH - win.y * _halfH, win.z);
        }
    }
}
