/*
 * Holds the input for one wire polygon: centerline points, lock vectors and obesities keyed by
 * point index, plus visibility, validity and length. Every constructor calls Init first, so the
 * collections start empty, and then overwrites whichever ones it receives. Unless they are passed
 * in, IsValid and Visible are true and Length is 0.
 */
using System.Collections.Generic;

using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers {
  public class WirePolygonSegment {
    ///<summary>
    ///Points list
    ///</summary>
    public IEnumerable<Point3> Points {
      get;
      private set;
    }

    /// <summary>
    /// Dictionary - point index and lock vector
    /// </summary>
    public IDictionary<int, Vector3> PointLockVector {
      get;
      private set;
    }

    /// <summary>
    /// Dictionary - point index and obesity
    /// </summary>
    public IDictionary<int, float> PointObesity {
      get;
      private set;
    }

    /// <summary>
    /// Visibility of segment
    /// </summary>
    public bool Visible {
      get;
      set;
    }

    /// <summary>
    /// is Valid
    /// </summary>
    public bool IsValid {
      get;
      private set;
    }

    /// <summary>
    /// Length
    /// </summary>
    public float Length {
      get;
      private set;
    }

    public WirePolygonSegment() {
      Init();
      IsValid = true;
      Visible = true;
    }

    /// <summary>
    /// Keeps the caller's sequence itself rather than a copy, so later changes to it show through.
    /// </summary>
    public WirePolygonSegment(IEnumerable<Point3> points) {
      Init();
      Points = points;
      IsValid = true;
      Visible = true;
    }

    public WirePolygonSegment(IEnumerable<Point3> points, IDictionary<int, Vector3> pointLockVector) {
      Init();
      Points = points;
      PointLockVector = pointLockVector;
      IsValid = true;
      Visible = true;
    }

    /// <summary>
    /// Passing null for a dictionary replaces the empty one from Init with null.
    /// </summary>
    public WirePolygonSegment(IEnumerable<Point3> points, IDictionary<int, Vector3> pointLockVector, IDictionary<int,float> pointObesity) {
      Init();
      Points = points;
      PointLockVector = pointLockVector;
      PointObesity = pointObesity;
      IsValid = true;
      Visible = true;
    }

    public WirePolygonSegment(IEnumerable<Point3> points, IDictionary<int, Vector3> pointLockVector, IDictionary<int, float> pointObesity, float length) {
      Init();
      Points = points;
      PointLockVector = pointLockVector;
      PointObesity = pointObesity;
      IsValid = true;
      Visible = true;
      Length = length;
    }

    /// <summary>
    /// Validity comes from the caller, while the lock and obesity dictionaries stay empty.
    /// </summary>
    public WirePolygonSegment(IEnumerable<Point3> points, bool isValid) {
      Init();
      Points = points;
      IsValid = isValid;
      Visible = true;
    }
    public WirePolygonSegment(IEnumerable<Point3> points, bool isValid, bool isVisible) {
      Init();
      Points = points;
      IsValid = isValid;
      Visible = isVisible;
    }

    /// <summary>
    /// Gives every instance empty, non-null collections before any constructor argument is applied.
    /// </summary>
    private void Init() {
      PointLockVector = new Dictionary<int, Vector3>();
      Points = new List<Point3>();
      PointObesity = new Dictionary<int, float>();
    }
  }
}
