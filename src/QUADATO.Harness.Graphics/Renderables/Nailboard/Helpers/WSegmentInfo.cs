/*
 * Serializable description of one wire segment: start and end points, a direction vector per end,
 * optional stripping and coating lengths, per-end obesity, overall length and obesity, and a
 * fan-visibility flag. Points, length and obesity are set only by the constructor or by Recompute,
 * while the other values have public setters. Recompute returns a new instance with both points
 * multiplied by a position matrix and everything else copied.
 */
using System;

using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers {
  [Serializable, SerializedClass("wsegmentinfo")]
  public class WSegmentInfo : ISegmentInfo {

    [Serialized("visfan")]
    bool _visFan;

    /// <summary>
    /// Fan visibility
    /// </summary>
    public bool VisibleFan {
      get {
        return _visFan;
      }
      set {
        _visFan = value;
      }
    }


    [Serialized("spt")]
    Point3 _startPt;

    /// <summary>
    /// Start point
    /// </summary>
    public Point3 StartPoint {
      get {
        return _startPt;
      }
    }

    [Serialized("spta")]
    Vector3 _startPointAngle;

    /// <summary>
    /// Start point angle
    /// </summary>
    public Vector3 StartPointAngle {
      get {
        return _startPointAngle;
      }
      set {
        _startPointAngle = value;
      }
    }

    /// <summary>
    /// Null means no stripping length is set for the start end, and both constructors leave it
    /// null.
    /// </summary>
    [Serialized("sstriplen")]
    float? _startStrippingLength;

    /// <summary>
    /// Start point stripping length
    /// </summary>
    public float? StartStrippingLength {
      get {
        return _startStrippingLength;
      }
      set {
        _startStrippingLength = value;
      }
    }

    [Serialized("scoatlen")]
    float? _startCoatingLength;
    
    /// <summary>
    /// Start point coating length
    /// </summary>
    public float? StartCoatingLength {
      get {
        return _startCoatingLength;
      }
      set {
        _startCoatingLength = value;
      }
    }

    /// <summary>
    /// Start-end obesity, copied unchanged by Recompute; the constructors leave it at its default
    /// of 0.
    /// </summary>
    [Serialized("spobez")]
    float _startPtObesity;

    /// <summary>
    /// Start point obesity
    /// </summary>
    public float StartPointObesity {
      get {
        return _startPtObesity;
      }
      set {
        _startPtObesity = value;
      }
    }

    [Serialized("ept")]
    Point3 _endPt;

    /// <summary>
    /// End point
    /// </summary>
    public Point3 EndPoint {
      get {
        return _endPt;
      }
    }

    [Serialized("epta")]
    Vector3 _endPointAngle;

    /// <summary>
    /// End point angle
    /// </summary>
    public Vector3 EndPointAngle {
      get {
        return _endPointAngle;
      }
      set {
        _endPointAngle = value;
      }
    }


    [Serialized("estriplen")]
    float? _endStrippingLength;

    /// <summary>
    /// End point stripping length
    /// </summary>
    public float? EndStrippingLength {
      get {
        return _endStrippingLength;
      }
      set {
        _endStrippingLength = value;
      }
    }

    [Serialized("ecoatlen")]
    float? _endCoatingLength;

    /// <summary>
    /// End point coating length
    /// </summary>
    public float? EndCoatingLength {
      get {
        return _endCoatingLength;
      }
      set {
        _endCoatingLength = value;
      }
    }

    [Serialized("epobez")]
    float _endPtObesity;

    /// <summary>
    /// End point obesity
    /// </summary>
    public float EndPointObesity {
      get {
        return _endPtObesity;
      }
      set {
        _endPtObesity = value;
      }
    }

    /// <summary>
    /// Stored as given to the constructor; Recompute copies it and does not measure it from the
    /// transformed points.
    /// </summary>
    [Serialized("len")]
    float _length;

    /// <summary>
    /// Length
    /// </summary>
    public float Length {
      get {
        return _length;
      }
    }

    [Serialized("obez")]
    float _obesity;

    /// <summary>
    /// Obesity
    /// </summary>
    public float Obesity {
      get {
        return _obesity;
      }
    }

    public WSegmentInfo() {
      // Leaves every new instance, including those from the chained constructor below, with no
      // stripping or coating lengths.
      EndCoatingLength = EndStrippingLength = StartCoatingLength = StartStrippingLength = null;
    }

    /// <summary>
    /// The per-end angles and obesities keep their field defaults and must be set afterwards
    /// through their properties.
    /// </summary>
    public WSegmentInfo(bool visibility, Point3 startPoint, Point3 endPoint, float length, float obesity) : this() {
      _visFan = visibility;
      _startPt = startPoint;
      _endPt = endPoint;
      _length = length;
      _obesity = obesity;
    }

    /// <summary>
    /// Only the start and end points are multiplied by posMtx. The angle vectors are copied as
    /// stored, so a rotating matrix leaves StartPointAngle and EndPointAngle unchanged, and Length
    /// is copied rather than measured between the new points.
    /// </summary>
    public WSegmentInfo Recompute(Matrix4 posMtx) {
      return new WSegmentInfo() {
        _visFan = _visFan,
        _startPt = posMtx * _startPt,
        _endPt = posMtx * _endPt,
        _length = _length,
        _obesity = _obesity,
        _startStrippingLength = _startStrippingLength,
        _startCoatingLength = _startCoatingLength,
        _endStrippingLength = _endStrippingLength,
        _endCoatingLength = _endCoatingLength,
        StartPointAngle = _startPointAngle,
        EndPointAngle = _endPointAngle,
        StartPointObesity = StartPointObesity,
        EndPointObesity = EndPointObesity
      };
    }
  }
}
