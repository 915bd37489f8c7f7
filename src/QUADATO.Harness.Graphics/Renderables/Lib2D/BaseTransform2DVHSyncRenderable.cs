/*
 * An abstract 2D renderable base that keeps serialized line appearance (width with its unit,
 * pattern, disabled flag) and editable value holders for translation, rotation and scale. Its
 * transform holders stay in step with the inherited transform in two directions. Reading a *_VH
 * property first copies the current Translation, Rotation and Scale into the holders through
 * SynchronizeToLocalVars. Setting one stores the holder and pushes it back through
 * SynchronizeToMatrix. Helpers convert points and floats to and from ValueHolder lists while
 * recording units in Unit2List entries, flip points, pick extreme key points, derive a shared
 * pattern or width from children, and fill undo dictionaries around property changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Uvp;

using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Core.Utils;

using QUADATO.Harness.Graphics.NonInclude;
using QUADATO.Harness.Graphics.Renderables.Common;

using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    /// <summary>
    /// All the value holder synchronization is taken care of here:
    /// By calling SynchronizeToLocalVars and SynchronizeToMatrix,
    /// you can be sure the value holders and the actual matrix/local variables
    /// are always right!
    /// </summary>
    public abstract class BaseTransform2DVHSyncRenderable : BaseTransform2DLayerRenderable, ILineGraphTypeRenderable
    {
        /// <summary>
        /// While true, the Visible setter ignores writes; the Disable setter keeps this flag,
        /// Visible and the disabled-actions mask consistent.
        /// </summary>
        [Serialized("disab")]
        protected bool _disable;
        /// <summary>
        /// Line width expressed in the unit held by _Width_U; Initialize sets it to 0.00025.
        /// </summary>
        [Serialized("w")]
        protected float _Width;
        [Serialized("pattern")]
        protected LPattern _Pattern;

        /// <summary>
        /// Unit paired with _Width; only the Width_VH setter changes it, while the plain Width
        /// setter keeps the old unit.
        /// </summary>
        [Serialized("wu")]
        protected UNIT _Width_U;

        [Serialized("zlw")]
        protected bool _ZoomableLineWidth;

        /// <summary>
        /// Two holders, x then y, whose numbers are refreshed from Translation on every
        /// Translation_VH read.
        /// </summary>
        [Serialized("tr")]
        protected ValueHolderList _Tr;

        /// <summary>
        /// Mirrors only the z component of Rotation, in angle units.
        /// </summary>
        [Serialized("rt")]
        protected ValueHolder _Rt;

        /// <summary>
        /// A single number that SynchronizeToMatrix turns into the whole Scale vector.
        /// </summary>
        [Serialized("sc")]
        protected ValueHolder _Sc;

        protected BaseTransform2DVHSyncRenderable()
        {
            Initialize();
        }

        protected BaseTransform2DVHSyncRenderable(long refkey) : base(refkey)
        {
            Initialize();
        }

        /// <summary>
        /// Both constructors run this, so every instance starts with these defaults. The
        /// translation holders get length units, the rotation holder angle units, and the scale
        /// holder keeps ValueHolder's default unit.
        /// </summary>
        private void Initialize()
        {
            _disable = false;

            _Width = 0.00025f;
            _Color = new FlexColor(System.Drawing.Color.Black);
            _Pattern = LPattern.Solid;
            _layer = 0;
            
            _Width_U = (UNIT)Settings.GetUnits().Length;
            
            _Tr = new ValueHolderList(2);
            _Tr[0].UNIT = Settings.GetUnits().Length;
            _Tr[1].UNIT = Settings.GetUnits().Length;
            _Rt = new ValueHolder();
            _Rt.UNIT = Settings.GetUnits().Angle;
            _Sc = new ValueHolder();


            // This virtual hook is called during construction, so an override runs before the
            // derived class's own constructor body and cannot rely on fields that body assigns.
            SetDisabledActions();
            BaseTransformRenderable_NI.DefaultOrientation = Vector3.UnitX;
            Extension.AddRemovedField(this, "fill", typeof(FlexFill));
        }

        #region Abstract methods for 2D Objects
        public abstract void FlipPoints(FlipMethod flip, Point3 center);
        #endregion
        #region Accessor methods

        public virtual float Width
        {
            get { return _Width; }
            // Requests a geometry update but leaves _Width_U as it is, so the number is
            // reinterpreted in the existing unit.
            set { _Width = value; _TryUpdate(RenderableUpdateType.Geometry); }
        }

        public virtual bool ZoomableLineWidth
        {
            get { return _ZoomableLineWidth; }
            set { _ZoomableLineWidth = value; }
        }

        public override FlexClipboard.Type ClipBoardObjectType
        {
            get { return FlexClipboard.Type.TwoDExtendedObject; }
        }
        #endregion

        public virtual bool Disable
        {
            get { return _disable; }
            // Order matters: disabling hides first and then sets the flag, and enabling clears the
            // flag before showing, because Visible ignores writes while _disable is true.
            set
            {
                if (value)
                {
                    Visible = false;
                    _disable = true;
                }
                else
                {
                    _disable = false;
                    Visible = true;
                }

                // Disabling adds Visibility to the mask. Enabling ANDs the mask with the listed
                // set, which clears Visibility and any other bit not listed, while keeping listed
                // bits only if they were already set.
                if (_disable)
                    _disabledActions |=
                        RenderableActionType.Visibility;
                else
                    _disabledActions &=
                        RenderableActionType.Translate |
                        RenderableActionType.Rotate |
                        RenderableActionType.Scale |
                        RenderableActionType.Quality |
                        RenderableActionType.Delete |
                        RenderableActionType.Group |
                        RenderableActionType.ShowGrips |
                        RenderableActionType.CutCopyPaste |
                        RenderableActionType.FlipVertical |
                        RenderableActionType.FlipHorizontal;
            }
        }



        #region System Properties

        [UvcProperty("uvcVisible")]
        [Editable(Category = "pgcAppearance", Name = "pgnVisible", Description = "pgnVisible")]
        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                if (!_disable)
                    base.Visible = value;
            }
        }

        [UvcProperty("uvcColor")]
        [Editable(Category = "pgcAppearance", Name = "pgnColor", Description = "pgdColor")]
        public override FlexColor Color
        {
            get { return base.Color; }
            set { base.Color = value; }
        }

        [UvcProperty("uvcLineWidth")]
        [Editable(Category = "pgcAppearance", Name = "pgnLineWidth", Description = "pgdLineWidth",
            UnitClass = UNIT_CLASS.DISTANCE)]
        public virtual ValueHolder Width_VH
        {
            // Returns a fresh holder each time, so changing the returned object alone does not
            // alter _Width until it is assigned back.
            get { return ToValueHolder(_Width, _Width_U); }
            set
            {
                // Takes the holder's number as the new width and its unit into _Width_U through
                // the ref parameter.
                _Width = FromValueHolder(value, ref _Width_U);
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        [Editable(Category = "pgcAppearance", Name = "pgnLinePattern", Description = "pgdLinePattern")]
        public virtual LPattern Pattern
        {
            get
            {
                return _Pattern;
            }
            set
            {
                _Pattern = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        [Editable(Category = "pgcPosition", Name = "pgnTranslation2", Description = "pgdTranslation2",
            UnitClass = UNIT_CLASS.DISTANCE)]
        public virtual ValueHolderList Translation_VH
        {
            get
            {
                // Returns the live _Tr after refreshing it, so editing its numbers alone does not
                // move the object until the list is assigned back through the setter.
                SynchronizeToLocalVars();
                return _Tr;
            }
            set
            {
                // Keeps the caller's list object itself, and the transform is rebuilt from it
                // straight away.
                _Tr = value;
                
                SynchronizeToMatrix();
            }
        }

        [Editable(Category = "pgcPosition", Name = "pgnRotation2", Description = "pgdRotation2",
            UnitClass = UNIT_CLASS.ANGLE)]
        public virtual ValueHolder Rotation_VH
        {
            get
            {
                SynchronizeToLocalVars();
                return _Rt;
            }
            set
            {
                _Rt = value;
                SynchronizeToMatrix();
            }
        }

        [Editable(Category = "pgcPosition", Name = "pgnScale2", Description = "pgdScale2",
            UnitClass = UNIT_CLASS.UNITLESS)]
        [ForceRefresh]
        public virtual ValueHolder Scale_VH
        {
            get
            {
                SynchronizeToLocalVars();
                return _Sc;
            }
            
            set 
            {
                // Values below 1e-5, including zero and negatives, are dropped without any change,
                // so this property never applies such a scale.
                if (value.NumVal < 1e-5f)
                    return;
                
                _Sc = value;
                SynchronizeToMatrix();
            }
        }

        #endregion
        #region Commands
        public virtual RendPattern PatternCMD { get { return new RendPattern(this); } }

        public virtual RendWidth WidthCMD { get { return new RendWidth(this); } }
        #endregion
        #region Auxiliary methods

        /// <summary>
        /// Starts with two length units, one for x and one for y, matching the two-holder lists
        /// used by the point conversion helpers.
        /// </summary>
        [SerializedClass("unit2list")]
        public class Unit2List : List<UNIT>
        {
            public Unit2List() : base()
            {
                Add((UNIT)Settings.GetUnits().Length);
                Add((UNIT)Settings.GetUnits().Length);               
            }
        }

        [SerializedClass("unit2listlist")]
        public class Unit2ListList : List<Unit2List> { }

        /// <summary>
        /// Collects four groups in one pass: points sharing the smallest x, the largest x, the
        /// largest y (in sameMinY) and the smallest y (in sameMaxY). Equality is tested with
        /// tolerance against each group's first point. For (0,0), (2,0), (2,4) the result is the
        /// box centre (1,2), then (0,0), (2,0),(2,4), (2,4), (0,0),(2,0). A point can appear in
        /// several groups. Empty input gives an empty list.
        /// </summary>
        public static Point3List FindExtremeKeyPoints(Point3List allPts)
        {
            var pts = new Point3List();
            var sameMinX = new Point3List();
            var sameMaxX = new Point3List();
            var sameMinY = new Point3List();
            var sameMaxY = new Point3List();
            
            foreach (var pt in allPts)
            {
                if (sameMinX.Count == 0 || sameMinX[0].x.EqualsWithEps(pt.x))
                    sameMinX.Add(pt);
                else if (sameMinX[0].x > pt.x)
                    sameMinX = new Point3List(pt);
                
                if (sameMaxX.Count == 0 || sameMaxX[0].x.EqualsWithEps(pt.x))
                    sameMaxX.Add(pt);
                else if (sameMaxX[0].x < pt.x)
                    sameMaxX = new Point3List(pt);
                
                if (sameMinY.Count == 0 || sameMinY[0].y.EqualsWithEps(pt.y))
                    sameMinY.Add(pt);
                else if (sameMinY[0].y < pt.y)
                    sameMinY = new Point3List(pt);
                
                if (sameMaxY.Count == 0 || sameMaxY[0].y.EqualsWithEps(pt.y))
                    sameMaxY.Add(pt);
                else if (sameMaxY[0].y > pt.y)
                    sameMaxY = new Point3List(pt);
            }
            
            // Either all four groups are filled or none is, so the centre is added exactly when
            // the input has at least one point.
            if (sameMaxX.Count > 0 && sameMinX.Count > 0 && sameMinY.Count > 0 && sameMaxY.Count > 0)
                pts.Add(0.5f * new Point3(sameMaxX[0].x + sameMinX[0].x, sameMinY[0].y + sameMaxY[0].y, 0));
            
            pts.AddRange(sameMinX);
            pts.AddRange(sameMaxX);
            pts.AddRange(sameMinY);
            pts.AddRange(sameMaxY);
            
            return pts;
        }

        //Flip function
        protected void FlipPoints(FlipMethod flip, Point3 center, Point3[] pts)
        {
            if (!center.IsValid())
                return;

            for (var i = 0; i < pts.Length; i++)
            {
                if (!pts[i].IsValid())
                    continue;
                if (flip == FlipMethod.Vertical)
                    pts[i].Y = (2 * center.Y) - pts[i].Y;
                else
                    pts[i].X = (2 * center.X) - pts[i].X;
            }
        }

        //ValueHolder stuff

        //Multiple on list
        protected List<ValueHolderList> ToListOfValueHolderLists(Point3List pts3, List<Unit2List> units2)
        {
            ValueHolderList vhl;
            var ret = new List<ValueHolderList>();

            for (var i = 0; i < pts3.Count; i++)
            {
                vhl = new ValueHolderList(2);
                vhl[0].NumVal = pts3[i].x;
                vhl[0].UNIT = (int)units2[i][0];
                vhl[1].NumVal = pts3[i].y;
                vhl[1].UNIT = (int)units2[i][1];
                ret.Add(vhl);
            }

            return ret;
        }

        /// <summary>
        /// Reverse of ToListOfValueHolderLists: z is set to 0, and each holder's unit is written
        /// back into units2 in place, so units2 needs at least vhls.Count entries.
        /// </summary>
        protected Point3List FromListOfValueHolderLists(List<ValueHolderList> vhls, List<Unit2List> units2)
        {
            var pts = new Point3List();
            for (var i = 0; i < vhls.Count; i++)
            {
                pts.Add(new Point3((float) vhls[i][0].NumVal, (float) vhls[i][1].NumVal, 0));
                units2[i][0] = (UNIT)vhls[i][0].UNIT;
                units2[i][1] = (UNIT)vhls[i][1].UNIT;
            }

            return pts;
        }

        //Single on list
        protected ValueHolderList ToValueHolderList(Point3 pt3, Unit2List unit2)
        {
            var vhl = new ValueHolderList(2);
            vhl[0].NumVal = pt3.x;
            vhl[0].UNIT = (int)unit2[0];
            vhl[1].NumVal = pt3.y;
            vhl[1].UNIT = (int)unit2[1];
            return vhl;
        }

        /// <summary>
        /// Also overwrites both units in unit2 with the holders' units, and z becomes 0.
        /// </summary>
        protected Point3 FromValueHolderList(ValueHolderList vhl, Unit2List unit2)
        {
            var pt3 = new Point3((float) vhl[0].NumVal, (float) vhl[1].NumVal, 0);
            unit2[0] = (UNIT)vhl[0].UNIT;
            unit2[1] = (UNIT)vhl[1].UNIT;

            return pt3;
        }

        //Single outside list
        protected ValueHolder ToValueHolder(float numVal, UNIT unit)
        {
            return new ValueHolder() {NumVal = numVal, UNIT = (int)unit};
        }

        /// <summary>
        /// Returns the number narrowed to float and reports the holder's unit through the ref
        /// parameter.
        /// </summary>
        protected float FromValueHolder(ValueHolder vh, ref UNIT unit)
        {
            var retval = (float) vh.NumVal;
            unit = (UNIT)vh.UNIT;
            return retval;
        }

        /// <summary>
        /// Copies only translation x and y, rotation z and scale x; all other transform components
        /// are not represented in the holders.
        /// </summary>
        protected void SynchronizeToLocalVars()
        {
            _Tr[0].NumVal = Translation.x;
            _Tr[1].NumVal = Translation.y;
            _Rt.NumVal = Rotation.z;
            _Sc.NumVal = Scale.x;
        }

        /// <summary>
        /// Rebuilds all three transform parts from the holders. Translation z and rotation x and y
        /// are forced to 0, so any values there are lost on every sync.
        /// </summary>
        protected void SynchronizeToMatrix()
        {
            var vec = new Vector3();

            vec.x = (float) _Tr[0].NumVal;
            vec.y = (float) _Tr[1].NumVal;
            vec.z = 0f;
            Translation = vec;

            vec.x = 0f;
            vec.y = 0f;
            vec.z = (float) _Rt.NumVal;
            Rotation = vec;

            // Scale_VH later reads back only the x component of the vector built here.
            vec = (Vector3) (float) _Sc.NumVal;
            Scale = vec;
        }

        /// <summary>
        /// Produces count entries of two length units each, sized to meet the entry-count
        /// precondition of the conversion helpers above.
        /// </summary>
        protected Unit2ListList CreateUnitList(int count)
        {
            var retVal = new Unit2ListList();

            for (var i = 0; i < count; i++)
            {
                retVal.Add(new Unit2List());
            }

            return retVal;
        }

        /// <summary>
        /// Grip size multiplier relative to NORMAL, for example 0.5 for TINY and 2 for HUGE; any
        /// other value falls back to 1.
        /// </summary>
        protected override float ToManScaleRatio(CommonSettings.ManipSize manSize)
        {
            switch (manSize)
            {
                case CommonSettings.ManipSize.TINY:
                    return 0.5f;
                case CommonSettings.ManipSize.SMALL:
                    return 0.75f;
                case CommonSettings.ManipSize.NORMAL:
                    return 1.0f;
                case CommonSettings.ManipSize.BIG:
                    return 1.5f;
                case CommonSettings.ManipSize.HUGE:
                    return 2f;
                default:
                    return 1.0f;
            }
        }

        /// <summary>
        /// Empty default; overrides adjust _disabledActions and run during construction from
        /// Initialize.
        /// </summary>
        protected virtual void SetDisabledActions()
        {
        }

        /// <summary>
        /// Gives a shared pattern only when every line-type child agrees; children not implementing
        /// ILineGraphTypeRenderable are ignored. With no children, no line-type children, or
        /// children with Solid and another pattern, the result is ByLayer.
        /// </summary>
        protected LPattern GetPatternByChildren()
        {
            var retVal = LPattern.ByLayer;

            if (ChildCount == 0)
                return retVal;

            var patterns = Children.OfType<ILineGraphTypeRenderable>().Select(lg => lg.Pattern).Distinct().ToList();
            
            if (patterns.Count == 1)
                retVal = patterns[0];

            return retVal;
        }

        /// <summary>
        /// NaN marks "no single width": it is returned when there are no children, no line-type
        /// children, or at least two distinct widths. The unit always comes from this object's
        /// _Width_U, not from the children.
        /// </summary>
        protected ValueHolder GetWidthByChildren()
        {
            float width = float.NaN;

            if (ChildCount == 0)
                return ToValueHolder(width, _Width_U);

            var widths = Children.OfType<ILineGraphTypeRenderable>().Select(lg => lg.Width).Distinct().ToList();
            
            if (widths.Count == 1)
                width = widths[0];

            return ToValueHolder(width, _Width_U);
        }

        /// <summary>
        /// Default hookup point is the 45° on the bounding sphere
        /// </summary>
        /// <param name="option"></param>
        /// <returns></returns>
        public virtual Point3 GetOptimalHookUpPoint(HookUpOption option)
        {
            var sph = BoundingSphere;
            // π/4 is the 45° angle, in radians, passed together with the bounding sphere's centre
            // and radius.
            return Math2D.GetRelativePoint(sph.center, sph.radius, (float)Math.PI * .25f);
        }
        
        protected override IKeyPoint GetNewKeyPoint(Point3 position, IRenderable parent, int index)
        {
            // Key points made for this renderable are R2DKeyPoint instances carrying the parent
            // and index.
            return new R2DKeyPoint(position, parent, index);
        }
        #endregion
        #region IFlexSerializable

        public override void BeforeDelete()
        {
            // Detaches the grip group from its parent only when the whole chain exists, so objects
            // without grips are deleted without error.
            if (_GripPoints != null && _GripPoints.GripGroup != null && _GripPoints.GripGroup.Parent != null)
            {
                _GripPoints.GripGroup.Parent.Remove(_GripPoints.GripGroup);
            }
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();

            // A stored pattern with raw value 0xA is replaced by Solid, and the object is flagged
            // Dirty.
            if (_Pattern == (LPattern) 0xA)
            {
                _Pattern = LPattern.Solid;
                Dirty = true;
            }
        }

        #endregion

        #region IPropCmdChangeOwnGen members

        /// <summary>
        /// Name is not used. The returned dictionary, filled by AddToModifyUndoList before the
        /// change, must be handed to AfterPropChange, which completes it with FillModifyUndoList
        /// afterwards.
        /// </summary>
        public Dictionary<string, ChangedItem> BeforePropChange(string Name)
        {
            var changes = new Dictionary<string, ChangedItem>();
            AddToModifyUndoList(changes);
            return changes;
        }

        public void AfterPropChange(string Name, Dictionary<string, ChangedItem> changes)
        {
            FillModifyUndoList(changes);
        }

        #endregion
    }
}
