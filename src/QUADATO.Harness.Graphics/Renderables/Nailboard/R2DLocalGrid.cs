/*
 * Draws a radial grid around a center point for nailboards, in two variants that both hand the
 * drawing to GraphicsLibrary.InsertGridRadial. The abstract base stores the center, radius,
 * angular spacing and edge pattern, and every property setter stores its value and calls
 * _TryUpdate(Geometry), so Create runs again. The rotating variant uses the full radius and passes
 * a count of 1. The shrinking variant divides the radius by a divisor, turns the start direction
 * by _dirAngle and passes divisor times multiplier as the count. LocalGridSpacing snaps angles to
 * a fixed list of degree values and stores how many parts the full circle has. LocalGridDividing
 * snaps ratios to a fixed list of per-mille values and stores the divisor.
 */
using System;
using QUADATO.Harness.Core;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Tato trida umoznuje rotaci 2D gridu v zadanem stredu
    /// a polomeru, v zadanem uhlu, pro nailboardy pro korektni vykresleni v 3D.
    /// </summary>
    public abstract class R2DLocalGrid : BaseUserStaticRenderable
    {

        // ATTRIBUTES -------------------------------
        /// <summary>
        /// Stred.
        /// </summary>
        [Serialized("centr")]
        protected Point3 _center;
        /// <summary>
        /// Radius.
        /// </summary>
        [Serialized("red")]
        protected float _radius;
        /// <summary>
        /// Uhel pootoceni.
        /// </summary>
        [Serialized("spac")]
        protected LocalGridSpacing _gridsize;
        /// <summary>
        /// Pattern pro radialy.
        /// </summary>
        [Serialized("epatt")]
        protected EPattern _patternX; 


        // ACCESORS ---------------------

        /// <summary>
        /// Uhel o ktery se rotuje grid.
        /// </summary>
        public LocalGridSpacing Angle
        {
            get
            {
                return _gridsize;
            }
            // Only replacing the spacing object triggers a geometry rebuild. Changing fields on
            // the object returned by the getter does not call _TryUpdate.
            set
            {
                _gridsize = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Stred.
        /// </summary>
        public Point3 Center
        {
            get
            {
                // _center is kept in untransformed coordinates. The getter maps it through the
                // current transform matrix, and the setter applies the inverse, so a value written
                // and read back under an unchanged transform comes out the same.
                return _pTransform.Matrix * _center;
            }
            set
            {
                _center = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);

            }
        }

        /// <summary>
        /// Radius.
        /// </summary>
        public float Radius
        {
            get
            {
                return _radius;
            }
            set
            {
                _radius = value;
                _TryUpdate(RenderableUpdateType.Geometry);

            }
        }

        /// <summary>
        /// Pattern radalnich linii.
        /// </summary>
        public EPattern PatternX
        {
            get
            {
                return _patternX;
            }
            set
            {
                _patternX = value;
                _TryUpdate(RenderableUpdateType.Geometry);

            }
        }
        // CONSTRUCTORS -----------------------------
        /// <summary>
        /// Konstruktor
        /// </summary>
        public R2DLocalGrid()
        {
            // This constructor leaves _gridsize null, because it is a class-typed field with no
            // initializer. It must be assigned before either Create override runs, since both read
            // _gridsize.Angle and _gridsize.Spacing.
            _ContentType = GRAPH_TYPE.EDGE;
        }

        /// <summary>
        /// Konstruktor
        /// <param name="center">Stred</param>
        /// <param name="radius">Radius</param>
        /// <param name="angle">Uhel pootoceni</param>
        /// </summary>
        public R2DLocalGrid(Point3 center,
                            float radius,
                            float angle)
        {
            _center = center;
            _radius = radius;
            _gridsize = new LocalGridSpacing();
            // The angle is in radians and goes through LocalGridSpacing.Angle, which snaps it to
            // an allowed degree value. For example, 0.5236 rad becomes 30 degrees and 12 parts.
            _gridsize.Angle = angle;
            _patternX = EPattern.LongerDashed;
            _ContentType = GRAPH_TYPE.EDGE;
        }

        /// <summary>
        /// Konstruktor
        /// <param name="center">Stred</param>
        /// <param name="radius">Radius</param>
        /// <param name="angle">Uhel pootoceni</param>
        /// <param name="width">Sirka</param>
        /// <param name="pattern">Pattern</param>
        /// <param name="color">Barva</param>
        /// </summary>
        public R2DLocalGrid(Point3 center,
                            float radius,
                            float angle,
                            float width,
                            EPattern pattern,
                            FlexColor color) : this(center, radius, angle)
        {
            // Width, pattern and colour are set after the chained constructor runs, so the pattern
            // passed here replaces the LongerDashed default.
            _Width = width;
            _patternX = pattern;
            _Color = color;
        }
    }

    /// <summary>
    /// Rotacni Grid
    /// </summary>
    [SerializedClass("r2_dlocalgrid")]
    [Serializable]
    public class R2DLocalRotateGrid : R2DLocalGrid
    {
        // CONSTRUCTORS -----------------

        public R2DLocalRotateGrid() : base(){}

        /// <summary>
        /// Konstruktor
        /// <param name="center">Stred</param>
        /// <param name="radius">Radius</param>
        /// <param name="angle">Uhel pootoceni</param>
        /// </summary>
        public R2DLocalRotateGrid(Point3 center,
                            float radius,
                            float angle): base(center,radius, angle){}

        /// <summary>
        /// Konstruktor
        /// <param name="center">Stred</param>
        /// <param name="radius">Radius</param>
        /// <param name="angle">Uhel pootoceni</param>
        /// <param name="width">Sirka</param>
        /// <param name="pattern">Pattern</param>
        /// <param name="color">Barva</param>
        /// </summary>
        public R2DLocalRotateGrid(Point3 center,
                                float radius,
                                float angle,
                                float width,
                                EPattern pattern,
                                FlexColor color) : base(center, radius, angle, width, pattern, color)
        {}

        /// <summary>
        /// Vykresli grafiku.
        /// </summary>
        protected override void Create()
        {
            base.Create();

            GraphicsLibrary.Instance.SetEdgeWidth(_Width);
            GraphicsLibrary.Instance.SetEdgePattern(_patternX);

            // angle0Pt lies on the circle at angle zero (along +X), and refPt lies one spacing
            // step further round, at _gridsize.Angle. With 8 parts, refPt is at 45 degrees. The
            // count argument here is 1, while the shrinking grid passes RadialsCount.
            var angle0Pt = new Point3(_center.X + _radius, _center.Y, 0);
            var refPt = Math2D.GetRelativePoint(_center, _radius, _gridsize.Angle);
            GraphicsLibrary.Instance.InsertGridRadial(_center, angle0Pt, refPt, 1, _gridsize.Spacing);

            // The construction frame is a pure translation to the stored, untransformed _center,
            // not to the Center property.
            Construction.Init(Matrix4.FromTranslation((Vector3)_center));
        }
        /// <summary>
        /// Flipping leaves this grid unchanged.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {

        }
    }

    [SerializedClass("r2_slocalgrid")]
    [Serializable]
    public class R2DLocalShrinkGrid : R2DLocalGrid
    {
        /// <summary>
        /// Deleni gridu.
        /// </summary>
        [Serialized("div")]
        protected LocalGridDividing _griddiv;
        /// <summary>
        /// Smer rotace.
        /// </summary>
        [Serialized("dir")]
        protected float _dirAngle;

        // ACCESORS ---------------

        public LocalGridDividing Dividing
        {
            get
            {
                return _griddiv;
            }
            set
            {
                _griddiv = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public float DirectionAngle
        {
            get
            {
                return _dirAngle;
            }
            set
            {
                _dirAngle = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }
        // CONSTRUCTORS -----------------

        public R2DLocalShrinkGrid() : base(){}

        public R2DLocalShrinkGrid(Point3 center,
                            float radius,
                            float angle,
                            float dirAngle,
                            float ratio,
                            int multipling) : base(center, radius, angle)
        {
            // Both full constructors share Init. By this point the base constructor has already
            // built _gridsize from angle.
            Init(dirAngle, ratio, multipling);
        }

        public R2DLocalShrinkGrid(Point3 center,
                                  float radius,
                                  float angle,
                                  float dirAngle,
                                  float ratio,
                                  int multipling,
                                  float width,
                                  EPattern pattern,
                                  FlexColor color) : base(center, radius, angle, width, pattern, color)
        {
            Init(dirAngle, ratio, multipling);
        }

        private void Init(float dirAngle, float ratio, int multipling)
        {
            _dirAngle = dirAngle;
            _griddiv = new LocalGridDividing();
            // The ratio goes through LocalGridDividing.Ratio, which snaps it to an allowed
            // per-mille value and stores the divisor. The multiplier is stored unchanged.
            _griddiv.Ratio = ratio;
            _griddiv.Multipling = multipling;
        }
        protected override void Create()
        {
            base.Create();

            GraphicsLibrary.Instance.SetEdgeWidth(_Width);
            GraphicsLibrary.Instance.SetEdgePattern(_patternX);
            
            // divr is the radius shrunk by the divisor: radius 100 with ratio 0.25 (dividing 4)
            // gives 25. Both reference points lie at that distance, angle0Pt in direction
            // _dirAngle and refPt one spacing step beyond it, so the whole grid turns with
            // _dirAngle.
            var divr = _radius/_griddiv.Dividing;
            var angle0Pt = Math2D.GetRelativePoint(_center, divr, _dirAngle);
            var refPt = Math2D.GetRelativePoint(_center, divr, _gridsize.Angle + _dirAngle);
            // The count is divisor times multiplier; for example, 4 × 3 gives 12.
            GraphicsLibrary.Instance.InsertGridRadial(_center, angle0Pt, refPt,  _griddiv.RadialsCount(), _gridsize.Spacing);

            Construction.Init(Matrix4.FromTranslation((Vector3)_center));
        }
        /// <summary>
        /// As with the rotating grid, flipping does nothing.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {

        }
    }

    /// <summary>
    /// Gridove uhly..
    /// </summary>
    [Serializable]
    [SerializedClass("localgridspacing")]
    public class LocalGridSpacing
    {
        /// <summary>
        /// Povolene uhly ve stupnich.
        /// </summary>
        [NonSerialized]
        public int[] ANGLES = new int[] { 90, 60, 45, 30, 20, 15, 10, 5, 4, 3, 2, 1 };

        /// <summary>
        /// Pocet dilu celeho kruhu.
        /// </summary>

        [Serialized("spac")]
        public int _spacing;

        /// <summary>
        /// Spacing v radianech.
        /// </summary>
        public float Angle
        {
            get
            {
                // The angle is derived from the stored part count rather than kept: 8 parts give
                // 2π/8 ≈ 0.785 rad.
                return MathUtils2D.TwoPI / _spacing;
            }
            set
            {
                // The radian value is converted to degrees and passed to AngleInDegrees, so the
                // same snapping applies.
                AngleInDegrees = value * 57.295776f;
            }
        }

        /// <summary>
        /// Spacing ve stupnich
        /// </summary>
        public float AngleInDegrees
        {
            get
            {
                return 360f / _spacing;
            }
            set
            {
                // The value is rounded and matched against ANGLES. A match stores 360/angle parts
                // (30 gives 12). Any value not in the list, such as 7 or 0, falls back to 8 parts,
                // which is 45 degrees.
                var roundValue = MathUtils.Round(value);
                foreach (var angle in ANGLES)
                {
                    if (roundValue == angle)
                    {
                        _spacing = 360 / angle;
                        return;
                    }
                }
                _spacing = 8;
            }
        }

        /// <summary>
        /// Najde index v ANGLES.
        /// </summary>
        public int AngleIndex
        {
            get
            {
                // Integer division turns the part count back into degrees before the lookup: 12
                // parts give 30, which is index 3. The result is -1 when the value is not in
                // ANGLES.
                for (var i = 0; i < ANGLES.GetLength(0); i++)
                {
                    if (360 / _spacing == ANGLES[i])
                    {
                        return i;
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Pocet dilu celeho kruhu.
        /// </summary>
        public int Spacing
        {
            get
            {
                return _spacing;
            }
        }

        public LocalGridSpacing() { }

        public LocalGridSpacing Clone()
        {
            // Only _spacing is copied; the clone gets its own ANGLES array from the field
            // initializer.
            return new LocalGridSpacing()
            {
                _spacing = _spacing
            };
        }
    }

    /// <summary>
    /// Gridove promille.
    /// </summary>
    [Serializable]
    [SerializedClass("localgriddividing")]
    public class LocalGridDividing
    {
        /// <summary>
        /// Povolene pomery v promile.
        /// </summary>
        [NonSerialized]
        public int[] PROMILES = new int[] { 500, 250, 200, 125, 100, 50, 20, 10 };

        /// <summary>
        /// Dividing.
        /// </summary>
        [Serialized("divid")]
        public int _dividing;

        /// <summary>
        /// Multipling.
        /// </summary>
        [Serialized("multip")]
        public int _multipling;

        /// <summary>
        /// Ratio.
        /// </summary>
        public float Ratio
        {
            get
            {
                // The ratio is 1 over the stored divisor, so dividing 4 reads back as 0.25.
                return 1f / _dividing;
            }
            set
            {
                // The ratio is scaled to per-mille and truncated by the int cast before snapping.
                // 0.25 gives 250, while 0.1249 gives 124, which is not listed and so falls back to
                // dividing 4.
                RatioInPromiles = (int)(value * 1000f);
            }
        }

        /// <summary>
        /// Ratio v promiles.
        /// </summary>
        public float RatioInPromiles
        {
            get
            {
                // This uses integer division: dividing 8 gives 125, and dividing 3 gives 333.
                return 1000 / _dividing;
            }
            set
            {
                // The rounded value is matched against PROMILES. A match stores 1000/promille (200
                // gives 5); anything else sets the divisor to 4.
                var roundValue = MathUtils.Round(value);
                foreach (var promille in PROMILES)
                {
                    if (roundValue == promille)
                    {
                        _dividing = 1000 / promille;
                        return;
                    }
                }
                _dividing = 4;
            }
        }

        /// <summary>
        /// Najde index PROMILES.
        /// </summary>
        public int RatioIndex
        {
            get
            {
                for (var i = 0; i < PROMILES.GetLength(0); i++)
                {
                    // This uses the same integer back-conversion as RatioInPromiles and returns -1
                    // when nothing matches.
                    if (1000 / _dividing == PROMILES[i])
                    {
                        return i;
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Dividing.
        /// </summary>
        public int Dividing
        {
            get
            {
                return _dividing;
            }
            // Unlike RatioInPromiles, this setter stores the divisor directly with no snapping. A
            // value such as 3 is accepted, and RatioIndex then returns -1 because 333 is not in
            // PROMILES.
            set
            {
                _dividing = value;
            }
        }

        /// <summary>
        /// Muliplying.
        /// </summary>
        public int Multipling
        {
            get
            {
                return _multipling;
            }
            set
            {
                _multipling = value;
            }
        }

        public LocalGridDividing(){}

        public int RadialsCount()
        {
            // The product of divisor and multiplier is used as the count argument of the shrinking
            // grid's InsertGridRadial call.
            return _dividing * _multipling;
        }

        public LocalGridDividing Clone()
        {
            // Both counts are copied as they are; the clone gets its own PROMILES array.
            return new LocalGridDividing()
            {
                _dividing = _dividing,
                _multipling = _multipling
            };
        }
    }

}
