/*
 * Describes a vertical extrusion of a profile along Z by a height, and on demand derives its flat
 * faces as loops of lines. The first read of Geometries builds a dictionary from face plane to
 * edge lines and caches it. Every OnPropertyChanged clears that cache, so each setter forces a
 * rebuild on the next read. The profile is treated as closed, so its last point is joined back to
 * the first.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.Common.Extensions;
using System.Linq;
using QUADATO.Harness.Graphics.Geometrics.MetaGeometries;
using QUADATO.Harness.Core.Utils;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric
{
   /// <summary>
   /// vertical protrusion based on polyline
   /// </summary>
   [Serializable]
   [SerializedClass("g_prot")]
   public class ProtrusionGeometry : Geometry, IMetaGeometryData
   {

      #region fields

      [SerializedAttribute("h")]
      protected ValueHolderLight _height;

      [SerializedAttribute("xsec")]
      protected Point3List _crossSection;

      private Dictionary<Plane, List<IMetaGeometry>> __metageometries;

      #endregion
      #region constructors

      protected ProtrusionGeometry()
          : base()
      {
      }

      public ProtrusionGeometry(Point3List profile, float height)
          : base(true)
      {
         // The float height is wrapped in a holder that uses the geometry's length unit.
         var targetUnits = GetUnits().Length;
         _crossSection = profile;
         _height = new ValueHolderLight(height, targetUnits);
      }

      public ProtrusionGeometry(Point3List profile, ValueHolderLight height_V)
         : base(true)
      {
         _crossSection = profile;
         _height = height_V;
      }

      #endregion

      #region properties

      public Point3List CrossSection
      {
         set
         {
            _crossSection = value;
            OnPropertyChanged("Profile");
         }
         get
         {
            return _crossSection;
         }
      }

      public float Height
      {
         set
         {
            // Writes into the existing holder instead of replacing it; the getter converts the
            // holder to a float.
            _height.SIValue =  value;
            OnPropertyChanged("Height");
         }
         get
         {
            return _height;
         }
      }

      public ValueHolderLight Height_V
      {
         set
         {
            _height = value;
            OnPropertyChanged("Height");
         }
         get
         {
            return _height;
         }
      }
      #endregion

      #region members
      protected override void OnPropertyChanged(string property)
      {
         // Because the base class also calls this method through virtual dispatch, any property
         // change it raises drops the cached faces too.
         __metageometries = null;
         base.OnPropertyChanged(property);
      }

      #endregion
      #region Implementation of IMetaGeometryData

      public Dictionary<Plane, List<IMetaGeometry>> Geometries
      {
         get
         {
            // A missing profile, fewer than two points or a height within 1e-5 of zero gives no
            // faces: null is returned and nothing is cached.
            if (_crossSection == null || _crossSection.Count < 2 || _height.SIValue.IsCloseToZero(1e-5f))
               return null;
            return __metageometries ?? (__metageometries=GenerateMetaGeometries());
         }
      }

      #endregion

      private Dictionary<Plane, List<IMetaGeometry>> GenerateMetaGeometries()
      {
         int nPts = _crossSection.Count;
         var ret = new Dictionary<Plane, List<IMetaGeometry>>(2 + nPts);
         var frontSide = new List<IMetaGeometry>(nPts);
         var backside = new List<IMetaGeometry>(nPts);
         // The top cap lies at z = height and faces +Z; the bottom cap passes through the origin
         // and faces -Z. Add is used because the dictionary holds no other keys yet.
         ret.Add(new Plane(new Point3(0, 0, this._height), Vector3.UnitZ), frontSide);
         ret.Add(new Plane(Point3.Zero, Vector3.NegativeUnitZ), backside); // backside
         for (int i = 0; i < nPts; i++)
         {
            var p1 = _crossSection[i];
            var p2 = _crossSection[(i+1) % nPts];
            // Top points take z = height in place of the profile point's own z, while bottom edges
            // use the profile points unchanged.
            var p3 = p1.WithZ(_height);
            var p4 = p2.WithZ(_height);
            backside.Add(new MetaLine(p1, p2));
            frontSide.Add(new MetaLine(p3, p4));
            // Each profile edge yields a side quad p1-p2-p4-p3 in the plane through p1, p2 and p4.
            // A 4-point square profile gives 4 side quads plus two caps of 4 lines each.
            ret.KeyListSafeAdd(new Plane(p1, p2, p4), new List<IMetaGeometry>(4)
            {
               new MetaLine(p1, p2),
               new MetaLine(p2, p4),
               new MetaLine(p4, p3),
               new MetaLine(p3, p1)
            });
            
         }
         return ret;
      }
   }
}
