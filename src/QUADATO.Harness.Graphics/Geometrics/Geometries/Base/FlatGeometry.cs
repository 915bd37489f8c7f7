/*
 * Abstract base for flat geometries that keeps a serialized origin, rotation and line width.
 * Setting Origin or Rotation raises a change notification, but the constructors write the fields
 * directly, so nothing is raised during construction.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using System.Drawing;
namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Base
{
  public abstract class FlatGeometry : Geometry
  {
    [Serialized("origin")]
    protected Point3 _origin;
    public Point3 Origin { get { return this._origin; } set { this._origin = value; this.RaisePropertyChanged("Origin"); } }
    [Serialized("rotation")]
    protected float _rotation;
    public float Rotation { get { return this._rotation; } set { this._rotation = value; this.RaisePropertyChanged("Rotation"); } }
    /// <summary>
    /// No property exposes the line width, so it is set by the constructors and read or changed
    /// only through subclasses.
    /// </summary>
    [Serialized("width")]
    protected float _width;

    public FlatGeometry()
    {

    }

    /// <summary>
    /// Places the geometry at Point3.Zero with a rotation of 0.
    /// </summary>
    public FlatGeometry(bool init, float lineWidth)
      : this(init, Point3.Zero, 0, lineWidth) { }

    public FlatGeometry(bool init, Point3 origin, float rotation, float lineWidth)
      : base(init)
    {
      this._origin = origin;
      this._rotation = rotation;
      this._width = lineWidth;
    }
  }
}
