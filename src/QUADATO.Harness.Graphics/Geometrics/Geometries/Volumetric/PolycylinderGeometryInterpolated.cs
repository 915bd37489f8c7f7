/*
 * Keeps the control points of an interpolated polycylinder and clears the per-point
 * InterpolatedPoints cache whenever the path shape changes. The code treats the cache on point i
 * as the segment from point i to point i+1: a new start vector clears point 0, and a new end
 * vector clears point Count-2. Edits made through the setters and methods below clear the affected
 * caches, either directly or through SetDirty, and most then raise a property-changed
 * notification.
 */
using System.Collections.Generic;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Interpolation;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric
{
   [System.Serializable]
   [SerializedClass("g_pcylI")]
   public class PolycylinderGeometryInterpolated : PolycylinderGeometryBase<PolycylinderControlPoint>
   {
      #region Fields

      /// <summary>
      /// Changing either tangent clears only the cached segment at that end of the path.
      /// </summary>
      [SerializedAttribute("sVec")]
      protected  Vector3 _startVec;
      [SerializedAttribute("eVec")]
      protected  Vector3 _endVec;
      
      [SerializedAttribute("vecCoef")]
      protected float _outVectorCoef;
      
      [SerializedAttribute("fmp")]
      protected bool _forceMiddlePoint;
      [SerializedAttribute("alg")]
      protected PathInterpolationAlg _alg;

      #endregion

      #region Constructor

      public PolycylinderGeometryInterpolated()
         : base()
      {
      }

      public PolycylinderGeometryInterpolated(IEnumerable<PolycylinderControlPoint> intPts, ValueHolderLight rad_V,
                                              PathInterpolationAlg alg)
         : base(intPts, rad_V)
      {
         _alg = alg;
      }

      /// <param name="intPts"> interpolation Points</param>
      /// <param name="rad">radius</param>
      public PolycylinderGeometryInterpolated(IEnumerable<PolycylinderControlPoint> intPts, float rad,
                                              PathInterpolationAlg alg)
         : this(intPts, default(ValueHolderLight), alg)
      {
         // The chained constructor passes a default holder, so the radius is replaced here with a
         // holder built from rad in the geometry's length unit.
         int targetUnits = this.GetUnits().Length;
         _rad = new ValueHolderLight(rad, targetUnits);
      }
      #endregion

      #region Public Interface

      #region Properties


      public Vector3 StartVector
      {
         get { return _startVec; }
         set
         {
            // An equal vector returns early, so assigning an unchanged value keeps the cached
            // first segment.
            if (Math3D.VectorEqual(_startVec, value))
               return;
            _startVec = value;
            if (Count > 0)
               this[0].InterpolatedPoints = null;
         }
      }

      public Vector3 EndVector
      {
         get { return _endVec; }
         set
         {
            if (Math3D.VectorEqual(_endVec, value))
               return;
            _endVec = value;
            int ct = Count;
            // The last segment starts at index Count-2; with fewer than two points there is no
            // segment to clear.
            if (ct > 1)
               this[ct-2].InterpolatedPoints = null;
         }
      }

      public override Vector3 StartVectorPhys
      {
         get
         {
            // Without two computed path points there is no direction, so the base value is used.
            // Both this and EndVectorPhys pass the inner point first and the end point second, so
            // the two vectors mirror each other.
            if (PolycylinderPoints == null || (PolycylinderPoints.Length) < 2)
               return base.StartVectorPhys;
            else
               return new Vector3(PolycylinderPoints[1], PolycylinderPoints[0]).ToNormalized();
         }
      }

      public override Vector3 EndVectorPhys
      {
         get
         {
            int count;
            if (PolycylinderPoints == null || (count = PolycylinderPoints.Length)<2)
               return base.EndVectorPhys;
            else
               return new Vector3(PolycylinderPoints[count-2], PolycylinderPoints[count-1]).ToNormalized();
         }
      }


      /// <summary>
      /// This setter, like those of ForceMiddlePoint and Algorithm, clears no cached segment. It
      /// raises its notification under a name ("outVecCoef", "forceMiddlePoint",
      /// "InterpolationAlgorithm") that differs from the property name, and listeners must match
      /// that name.
      /// </summary>
      public float OutvectorCoeficient 
      {
         get { return _outVectorCoef; }
         set {
            _outVectorCoef = value;
            RaisePropertyChanged("outVecCoef"); }
      }


      public bool ForceMiddlePoint 
      {
         get { return _forceMiddlePoint; } 
         set { _forceMiddlePoint = value; RaisePropertyChanged("forceMiddlePoint"); }
      }

      public PathInterpolationAlg Algorithm
      {
         get
         {
            return _alg;
         }
         set
         {
            _alg = value;
            RaisePropertyChanged("InterpolationAlgorithm");
         }
      }

      /// <summary>
      /// Returns the live list, so changes made through it clear no cached segment and raise no
      /// notification.
      /// </summary>
      public List<PolycylinderControlPoint> ControlPointList
      {
         get { return _controlPoints; }
      }
      #endregion

      #region Methods

      public void AddControlPoint(PolycylinderControlPoint pt)
      {
         // The old last segment (Count-2 to Count-1) ends where the new point is attached, so it
         // is cleared before Add while Count still holds the old size. With 3 points, point 1 is
         // cleared and the new point becomes index 3.
         if (Count > 1)
            this[Count - 2].InterpolatedPoints = null;
         _controlPoints.Add(pt);
         RaisePropertyChanged("added CP");
      }

      public void RemoveControlPoint(int index)
      {
         if (index < 0 || index >= Count)
            return;
         _controlPoints.RemoveAt(index);
         // SetDirty runs against the shortened list, so it clears the segments around the two
         // points that are now adjacent at index-1 and index.
         SetDirty(index);
         RaisePropertyChanged("removed CP"+index);
      }

      public void InsertControlPoint(int index, PolycylinderControlPoint pt)
      {
         if (index < 0 || index > Count)
            return;
         // Appending goes through AddControlPoint, which has its own invalidation and raises
         // "added CP" instead of "inserted CP".
         if (index == Count)
         {
            AddControlPoint(pt);
            return;
         }
         _controlPoints.Insert(index, pt);
         SetDirty(index);
         RaisePropertyChanged("inserted CP " + index);
      }

      public void SetPoint(int index, Point3 pos)
      {
         // An out-of-range index, a null point or an unchanged position leaves the geometry and
         // its caches untouched.
         if (index >= 0 && index < Count
              && this[index] != null
              && !Math3D.PointEqual(this[index], pos))
         {
            this[index].Position = pos;
            SetDirty(index);
            RaisePropertyChanged("ctrlPointPosition-" + index);
         }
      }


      public void SetBendRadius(int index, float value)
      {
         if (index >= 0 && index < Count
              && this[index] != null
                  && !this[index].BendRadius.EqualsWithEps(value))
         {
            // A negative radius marks the point as Intersect. Only the two segments that meet at
            // this point are cleared.
            this[index].Intersect = value < 0;
            this[index].BendRadius = value;
            this[index].InterpolatedPoints = null;
            if (index > 0)
               this[index - 1].InterpolatedPoints = null;
            RaisePropertyChanged("ctrlPoint-BendRad" + index);
         }
      }
      #endregion

      /// <summary>
      /// A point's position affects up to two segments on each side. With Count = 5, index 2 clears
      /// points 3, 2, 0 and 1; index 4 clears 2 and 3; index 3 clears 3, 1 and 2; index 0 clears 1
      /// and 0.
      /// </summary>
      protected override void SetDirty(int index)
      {
         if (index < Count-2)
         {
            this[index + 1].InterpolatedPoints = null;
            this[index].InterpolatedPoints = null;
         }
         else if (index < Count-1)
            this[index].InterpolatedPoints = null;
         
         if (index > 1)
         {
            this[index - 2].InterpolatedPoints = null;
            this[index - 1].InterpolatedPoints = null;
         }
         else if (index == 1)
         {
            this[0].InterpolatedPoints = null;
         }
      }

      public override void SetAllPointsDirty()
      {
         SetAllPointsDirty(this._controlPoints);
      }

      /// <summary>
      /// Clears the cache on every given point; a null sequence does nothing.
      /// </summary>
      public static void SetAllPointsDirty(IEnumerable<PolycylinderControlPoint> pts)
      {
         if (pts != null)
         {
            foreach (var ptc in pts)
               ptc.InterpolatedPoints = null;
         }
      }
      #endregion

   }
}
