/*
 * Draws a connection point as the base point marker plus a short arrow from the center in the
 * connection direction. The direction is stored in _ptRot relative to the renderable's Z rotation,
 * and ConnRotation adds that rotation back for callers and the editor. RepositionPoints folds the
 * total rotation into _ptRot before the base class runs. Scaling, deleting, grouping, clipboard
 * actions and flips are disabled.
 */
using System;
using System.ComponentModel;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

using System.ComponentModel;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Settings;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D {
    /// <summary>
    /// 2D renderable class representing a connect point
    /// </summary>
    [Serializable]
    [SerializedClass("r2_connpt")]
    public class R2DConnectPoint: R2DPoint {

        #region Fields

        [SerializedAttribute("r3did")] protected string _R3DID;

        /// <summary>
        /// Connection direction in radians relative to Rotation.Z. Create draws with this value
        /// directly.
        /// </summary>
        [SerializedAttribute("ptrot")] protected float _ptRot;

        [SerializedAttribute("crotu")] protected UNIT _ConnRot_U;

        #endregion

        /// <summary>
        /// Editor view of ConnRotation, converted with the unit held in _ConnRot_U.
        /// </summary>
        [Editable(Name = "pgnRotation2", Description = "pgdRotation2", Category = "pgcPosition", UnitClass = UNIT_CLASS.ANGLE)]
        public ValueHolder ConnRotation_VH
        {
            get { return ToValueHolder(this.ConnRotation, _ConnRot_U); }
            set
            {
                this.ConnRotation = FromValueHolder(value, ref _ConnRot_U);
            }
        }

        /// <summary>
        /// Overridden to mark the name read-only in the editor; both accessors pass through to the
        /// base.
        /// </summary>
        [Editable(Name = "pgnName", Description = "pgdName", Category = "pgcGeneral", ReadOnly = true)]
        [ForceRefresh]
        public override string Name {
            get { return base.Name; }
            set {
                base.Name = value;
            }
        }

        #region Properties

        public String R3DID {
            get { return _R3DID; }
            set { _R3DID = value; }
        }

        /// <summary>
        /// Gets or sets the rotation symbol.
        /// </summary>
        public float ConnRotation
        {
            // For example, _ptRot 0.5 with Rotation.Z 1 reads as 1.5. Setting 2 while Rotation.Z
            // is 1 stores 1, so reading back gives 2.
            get { return this._ptRot + this.Rotation.Z; }
            set
            {
                this._ptRot = value - this.Rotation.Z;
                this._TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// LINE is OR-ed into the content type set by the base rather than replacing it.
        /// </summary>
        public R2DConnectPoint() : base() {
            this._ContentType |= GRAPH_TYPE.LINE;
        }

        public R2DConnectPoint(Point3 center, float pointSize, float rotation, bool register) : 
            base(center, pointSize, register) {
            _ptRot = rotation;
            // Only this constructor forces FlexColor.Gray50; the other takes the color from the
            // caller.
            this._Color = FlexColor.Gray50;
            this._ConnRot_U = (UNIT)Settings.GetUnits().Angle;
            this._ContentType |= GRAPH_TYPE.LINE;
        }

        public R2DConnectPoint(Point3 center, float pointSize, float rotation, FlexColor color, bool register) :
            base(center, pointSize, color, register) {
            _ptRot = rotation;
            this._ConnRot_U = (UNIT)Settings.GetUnits().Angle;
            this._ContentType |= GRAPH_TYPE.LINE;
        }

        #endregion

        protected override void Create() {
            base.Create();
            // The arrow shaft ends one twentieth of the point size from the center, in direction
            // _ptRot. Two barbs, each one hundredth of the point size, leave the tip at ±11π/12
            // from that direction, so they point back toward the center. A size of 100 gives a
            // shaft of 5 and barbs of 1.
            var savedStartPoint = Math2D.GetRelativePoint(_center, _pointsize / 20, _ptRot);
            var mark00 = Math2D.GetRelativePoint(savedStartPoint, _pointsize / 100, _ptRot - (float)(Math.PI * 11 / 12));
            var mark01 = Math2D.GetRelativePoint(savedStartPoint, _pointsize / 100, _ptRot + (float)(Math.PI * 11 / 12));

            GraphicsLibrary.Instance.SetLineWidth(_Width);
            GraphicsLibrary.Instance.SetLinePattern(_Pattern, LCap.None, LCap.None);

            GraphicsLibrary.Instance.InsertLine(_center, savedStartPoint);
            GraphicsLibrary.Instance.InsertLine(savedStartPoint, mark00);
            GraphicsLibrary.Instance.InsertLine(savedStartPoint, mark01);
        }

        protected override void SetDisabledActions() {
            _disabledActions = RenderableActionType.Scale |
                               RenderableActionType.Delete |
                               RenderableActionType.Group |
                               RenderableActionType.CutCopyPaste |
                               RenderableActionType.FlipVertical |
                               RenderableActionType.FlipHorizontal;
        }

        protected override void SetMarkerSymbolStyle() {
            GraphicsLibrary.Instance.SetMarkerSymbol(MSymbol.SYM_OCTAGON);
        }

        public override void RepositionPoints()
        {
            // Stores the total rotation, including Rotation.Z, in _ptRot before the base class
            // repositions.
            this._ptRot = this.ConnRotation;
            base.RepositionPoints();
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();

            // Data read without a rotation unit falls back to radians.
            if (_ConnRot_U == UNIT.NONE)
                _ConnRot_U = UNIT.RAD;
        }
    }
}
