/*
 * Defines the serializable base for entities held inside an imported vector subsymbol. It stores
 * the persisted type, visibility and export flags, a parent renderable that is not persisted, and
 * a handler for fields that were dropped from older saved data. Subclasses must implement Create
 * and TransformBy, and they may override the conversions to geometry, renderables and key points,
 * whose defaults return null or an empty list. ToGeometries, ToString and GetLineWeight work
 * through those overridable hooks and the subsymbol passed to them. Two static helpers turn an
 * AutoCAD color index or a packed RGB integer into a FlexColor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Renderables.Common;

using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    /// <summary>
    /// Imported Vector Subsymbol 
    /// </summary>
    [Serializable]
    [SerializedClass("e_baseentity")]
    public abstract class BaseEntity : IWithRemovedFields
    {
        /// <summary>
        /// Each Serialized name is the key this field is stored under in persisted data.
        /// </summary>
        [Serialized("typ")]
        protected EntityType _type;
        [Serialized("vis")]
        protected bool _visible;
        /// <summary>
        /// New entities are exportable unless this flag is cleared.
        /// </summary>
        [Serialized("exportable")]
        protected bool _exportable = true;

        /// <summary>
        /// Not persisted, so after loading the parent has to be assigned again through Parent.
        /// </summary>
        [NonSerialized]
        protected IRenderable _parentRnd;

        /// <summary>
        /// Created once in the constructor and exposed through RemovedFieldHandler as an
        /// IVersionDeserializer.
        /// </summary>
        private readonly RemovedFieldHandler _removedFieldHandler;

        public BaseEntity()
        {
            _removedFieldHandler = new RemovedFieldHandler();
        }

        public EntityType Type => _type;

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        public bool Exportable
        {
            get { return _exportable; }
            set { _exportable = value; }
        }

        public IRenderable Parent
        {
            get { return _parentRnd; }
            set { _parentRnd = value; }
        }

        public IVersionDeserializer RemovedFieldHandler => _removedFieldHandler;

        public abstract void Create();

        public abstract void TransformBy(Matrix4 m);

        /// <summary>
        /// The default does nothing, so entities with no flippable points need no override.
        /// </summary>
        public virtual void FlipPoints(FlipMethod flip, Point3 center)
        { }

        /// <summary>
        /// The default yields no geometry; ToGeometries wraps whatever this returns.
        /// </summary>
        public virtual Geometry ToGeometry(IImportedVectorSubSymbol rnd) => null;

        public virtual IRenderable ToRenderable() => null;

        /// <summary>
        /// The default returns an empty list, which adds nothing when a subsymbol gathers its key
        /// points.
        /// </summary>
        public virtual Point3List CreateKeyPoints()
        {
            return new Point3List();
        }

        /// <summary>
        /// The sign is ignored, so -1 and 1 give the same color. Indices 1 to 9 and 250 to 256 come
        /// from the fixed table. Every other value, including 0 and anything above 256, falls
        /// through to the hue formula below.
        /// </summary>
        public static FlexColor Aci2FlexColor(int AutoCadColorIndex)
        {
            int Aci = System.Math.Abs(AutoCadColorIndex);

            if (Aci < 10 || Aci > 249)
            {
                switch (Aci)
                {
                    case 1:
                        return new FlexColor(255, 000, 000, 255);    // RED
                    case 2:
                        return new FlexColor(255, 255, 000, 255);    // YELLOW
                    case 3:
                        return new FlexColor(000, 255, 000, 255);    // GREEN
                    case 4:
                        return new FlexColor(000, 255, 255, 255);    // CYAN
                    case 5:
                        return new FlexColor(000, 000, 255, 255);    // BLUE
                    case 6:
                        return new FlexColor(255, 000, 255, 255);    // MAGENTA
                    case 7:
                        return new FlexColor(255, 255, 255, 255);    // WHITE
                    case 8:
                        return new FlexColor(128, 128, 128, 255);    // GRAY
                    case 9:
                        return new FlexColor(192, 192, 192, 255);    // LIGHT GRAY
                    case 250:
                        return new FlexColor(51, 51, 51, 255);       // GRAY 50
                    case 251:
                        return new FlexColor(91, 91, 91, 255);       // GRAY 90
                    case 252:
                        return new FlexColor(132, 132, 132, 255);    // GRAY 130
                    case 253:
                        return new FlexColor(173, 173, 173, 255);    // GRAY 170
                    case 254:
                        return new FlexColor(214, 214, 214, 255);    // GRAY 210
                    case 255:
                        return new FlexColor(255, 255, 255, 255);    // WHITE
                    case 256:
                        return FlexColor.Zero;
                }
            }

            float fHue;
            float fSaturation;

            // Each block of ten indices moves the hue on by 15, starting at 0 for index 10, so 20
            // gives 15 and 240 gives 345. Odd indices get saturation 0.5 and even ones 1.
            fHue = ((float)Aci - (Aci % 10) - 10) * 1.5f;
            fSaturation = 1 - (Aci % 2) * 0.5f;

            float fIntensity = 1.0f;

            // The last digit picks the intensity pair; digits 0 and 1 keep full intensity.
            switch (Aci % 10)
            {
                case 2:
                case 3:
                    fIntensity = 0.8f;
                    break;
                case 4:
                case 5:
                    fIntensity = 0.6f;
                    break;
                case 6:
                case 7:
                    fIntensity = 0.5f;
                    break;
                case 8:
                case 9:
                    fIntensity = 0.3f;
                    break;
            }

            float c1, c2, c3;

            // Maps the hue onto red, green and blue weights in three sectors 120 wide, and each
            // weight is clamped to 1 below.
            if (fHue <= 120)
            {
                c1 = (120 - fHue) / 60;
                c2 = fHue / 60;
                c3 = 0;
            }
            else if (fHue > 120 && fHue <= 240)
            {
                c1 = 0;
                c2 = (240 - fHue) / 60;
                c3 = (fHue - 120) / 60;
            }
            else
            {
                c1 = (fHue - 240) / 60;
                c2 = 0;
                c3 = (360 - fHue) / 60;
            }
            c1 = System.Math.Min(c1, 1);
            c2 = System.Math.Min(c2, 1);
            c3 = System.Math.Min(c3, 1);

            // Pulls each channel toward the strongest one by the saturation, then scales it by the
            // intensity. Example: index 11 gives hue 0, saturation 0.5 and intensity 1, with
            // weights (1,0,0) and max 1, so the result is (1, 0.5, 0.5). Index 10, with saturation
            // 1, gives (1, 0, 0).
            float Mx = System.Math.Max(c1, System.Math.Max(c2, c3));
            c1 = (Mx - fSaturation * (Mx - c1)) * fIntensity;
            c2 = (Mx - fSaturation * (Mx - c2)) * fIntensity;
            c3 = (Mx - fSaturation * (Mx - c3)) * fIntensity;

            return new FlexColor(c1, c2, c3);
        }

        /// <summary>
        /// Reads a packed 0xRRGGBB value: for 0x336699, r is 0x33, g is 0x66 and b is 0x99. Bits
        /// above the low 24 are dropped, and alpha is always 255.
        /// </summary>
        public static FlexColor AcadRGB2FlexColor(int AutoCadRGBCode)
        {
            int b = AutoCadRGBCode & 0xFF;
            int g = (AutoCadRGBCode >> 8) & 0xFF;
            int r = (AutoCadRGBCode >> 16) & 0xFF;
            return new FlexColor((byte)r, (byte)g, (byte)b, (byte)255);
        }

        public virtual string ToDebugString()
        {
            return GetType().Name;
        }

        /// <summary>
        /// Wraps the single ToGeometry result as a sequence; entities that produce several
        /// geometries override this.
        /// </summary>
        public virtual IEnumerable<Geometry> ToGeometries(IImportedVectorSubSymbol rnd)
        {
            return ToGeometry(rnd).Enumerate();
        }

        /// <summary>
        /// The subsymbol passed in must implement ILineGraphTypeRenderable, or the cast throws
        /// InvalidCastException.
        /// </summary>
        protected float GetLineWeight(IImportedVectorSubSymbol rnd)
        {
            return ((ILineGraphTypeRenderable)rnd).Width;
        }

        /// <summary>
        /// General String Function Overriding.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Joins the runtime type name with whatever GetEntityDebugInfo adds, which is an empty
            // string by default.
            return "Vector Symbol: {0} ({1})".FormatMe(GetType().Name, GetEntityDebugInfo());
        }

        public virtual object Clone()
        {
            // Hands the whole instance to MemoryClone; subclasses may override this to copy
            // differently.
            return Core.Utils.Utils.MemoryClone(this);
        }

        protected virtual string GetEntityDebugInfo()
        {
            return string.Empty;
        }
    }

}
