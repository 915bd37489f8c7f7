/*
 * Describes a solid made by revolving a cross section around the Z axis from a start angle to an
 * end angle, and derives its faces and rim curves on demand. Each cross-section point is read as
 * radius = x and height = z. Geometries builds and caches a dictionary from plane to meta
 * geometries, and every OnPropertyChanged clears it. For an open sweep the two flat end faces are
 * keyed by their planes. The circles or arcs traced by the cross-section points are gathered under
 * Plane.Invalid.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.Common.Extensions;
using System.Linq;
using QUADATO.Harness.Graphics.Geometrics.MetaGeometries;
using QUADATO.Harness.Core.Utils;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric
{
   /// <summary>
   /// protrusion revolved around the Z axis
   /// </summary>
   [Serializable]
   [SerializedClass("g_revProt")]
   public class RevProtrusionGeometry : Geometry, IMetaGeometryData
   {
      #region Fields

      [SerializedAttribute("ang_s")]
      protected ValueHolderLight _startAngle_V;

      [SerializedAttribute("ang_end")]
      protected ValueHolderLight _endAngle_V;

      [SerializedAttribute("xsec")]
      protected Point3List _xsec;

      private Dictionary<Plane, List<IMetaGeometry>> __metageometries;

      #endregion
      #region Public interface
      #region Constructors
      protected RevProtrusionGeometry()
          : base()
      {
      }

      public RevProtrusionGeometry(Point3List crossSection, float startAngle, float endAngle)
          : base(true)
      {
         // Float angles are wrapped in holders that use the geometry's angle unit.
         var targetAngleUnit = GetUnits().Angle ;
         _xsec = crossSection;
         _startAngle_V = new ValueHolderLight(startAngle, targetAngleUnit);
         _endAngle_V = new ValueHolderLight(endAngle, targetAngleUnit);
      }

      public RevProtrusionGeometry(Point3List profile, ValueHolderLight startAngle_V, ValueHolderLight endAngle_V)
          : base(true)
      {
         _xsec = profile;
         _startAngle_V = startAngle_V;
         _endAngle_V = endAngle_V;
      }

      #endregion

      #region Properties

      public Point3List CrossSection
      {
         set
         {
            _xsec = value;
            OnPropertyChanged("Profile");
         }
         get
         {
            return _xsec;
         }
      }

      public float StartAngle
      {
         set
         {
            // This setter and the EndAngle setter write into the existing holder; their getters
            // convert the holder to a float.
            _startAngle_V.SIValue = value;
            OnPropertyChanged("StartAngle");
         }
         get
         {
            return _startAngle_V;
         }
      }

      public ValueHolderLight StartAngle_V
      {
         set
         {
            _startAngle_V = value;
            OnPropertyChanged("StartAngle");
         }
         get
         {
            return _startAngle_V;
         }
      }

      public float EndAngle
      {
         set
         {
            _endAngle_V.SIValue = value;
            OnPropertyChanged("EndAngle");
         }
         get
         {
            return _endAngle_V;
         }
      }

      public ValueHolderLight EndAngle_V
      {
         set
         {
            _endAngle_V = value;
            OnPropertyChanged("EndAngle");
         }
         get
         {
            return _endAngle_V;
         }
      }


      /// <summary>
      /// The sweep counts as full when its span is a multiple of 2π within 1e-5. That holds for 0
      /// to 2π, and also for a zero span such as 0 to 0.
      /// </summary>
      public bool IsCyclic => ((EndAngle - StartAngle) % MathUtils2D.TwoPI).IsCloseToZero(1e-5f);
      
      /// <summary>
      /// Because &amp;&amp; binds tighter than ||, this is true when the first point is off the
      /// axis, or when both the second and the last points are. It needs at least two points.
      /// </summary>
      public bool IsDrilled => !_xsec[0].x.IsCloseToZero(1e-5f)
                               || !_xsec[1].x.IsCloseToZero(1e-5f) 
                               && !_xsec[_xsec.Count - 1].x.IsCloseToZero(1e-5f); 

      #endregion
      #endregion

      #region Private Methods

      /// <summary>
      /// Every setter ends in this call, so dropping the cache here covers all of them.
      /// </summary>
      protected override void OnPropertyChanged(string property)
      {
         __metageometries = null;
         base.OnPropertyChanged(property);
      }
      #endregion


      #region Implementation of IMetaGeometryData

      public Dictionary<Plane, List<IMetaGeometry>> Geometries
      {
         get
         {
            // A missing cross section, fewer than two points or an invalid angle gives null, and
            // nothing is cached.
            if (_xsec == null || _xsec.Count < 2 
                              || !EndAngle.IsValid() || !StartAngle.IsValid())
               return null;
            return __metageometries ?? (__metageometries=GenerateMetaGeometries());
         }
      }
      #endregion

      #region Helper functions


      private Dictionary<Plane, List<IMetaGeometry>> GenerateMetaGeometries()
      {
         var ret = new Dictionary<Plane, List<IMetaGeometry>>();

         if (!IsCyclic)
         {
            // End faces exist only for an open sweep. Each is the cross section rotated to that
            // angle and closed into a loop, in the plane through its first, second and last
            // points.
            var roundstart = ComputeXsectionOnAngle(_xsec, StartAngle).ToList();
            ret.KeyListSafeAdd(new Plane(roundstart[0], roundstart[1], roundstart.Last()),
                                CreateMetaLines(roundstart).ToList());
           
            var roundend = ComputeXsectionOnAngle(_xsec, EndAngle).ToList();
            ret.KeyListSafeAdd(new Plane(roundend[0], roundend[1], roundend.Last()), 
                                CreateMetaLines(roundend).ToList());
         } 

         Point3[] lines;

         if (!IsDrilled)
         {
            // Without drilling, the first point lies on the axis and is skipped, and so is the
            // second when it also lies there; Count-2 points are then taken. With 5 points, x0 = 0
            // and x1 ≠ 0, this gives points 1 to 3. When x1 = 0 as well, it gives points 2 to 4.
            int toRemove = _xsec.Count - 2;
            int toSkip = 1;
            if (_xsec[1].x.EqualsWithEps(0))
               toSkip = 2;

            lines = _xsec.GetRange(toSkip, toRemove).ToArray();
         }
         else
         {
            lines = _xsec.ToArray();
         }


         var pln = Plane.Invalid;

         if (IsCyclic)
         {
            // A full sweep turns each selected point into a circle around Z at height z with
            // radius x.
            ret.KeyListSafeAdd(pln, lines.Select(pt => new MetaCircle(new Point3(0, 0, pt.z), Vector3.UnitZ, pt.x) as IMetaGeometry).ToList());
         }
         else
         {
            // An open sweep gives arcs from StartAngle to EndAngle instead. Points within 1e-5 of
            // the axis are dropped, because a zero radius traces no arc.
            ret.KeyListSafeAdd(pln, lines.Where(p => !p.x.IsCloseToZero(1e-5f))
                                           .Select(pt => new MetaArc(new Point3(0, 0, pt.z), new Vector3(pt.x,0,0), new Vector3(0,pt.x,0), StartAngle, EndAngle) as IMetaGeometry).ToList());
         }

         return ret;
      }

      private static IEnumerable<Point3> ComputeXsectionOnAngle(IEnumerable<Point3> crosssection, float angle)
      {
         // Rotates each point about Z by angle, using x as the radius and ignoring y; at π/2, (r,
         // y, z) becomes about (0, r, z). The result is lazy, so callers materialize it with
         // ToList.
         var sin = MathUtils.Sin(angle);
         var cos = MathUtils.Cos(angle);
         return crosssection.Select(pt => new Point3(cos * pt.x, sin * pt.x, pt.z));
      }


      private IEnumerable<IMetaGeometry> CreateMetaLines(IEnumerable<Point3> pts)
      {
         var pList = pts.ToArray();
         return pList.Select((t, i) => new MetaLine(t, pList[(i + 1) % pList.Length]));
      }

      #endregion
   }

}
