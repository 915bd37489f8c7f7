/*
 * Connection-pin renderable tied to library mapping data. Setting PinMapping stores a
 * back-reference to the pin in the mapping and passes the mapping to the scene node as
 * PinMappingData. The Properties property works on the first connection point of the mapping's
 * composition, and every write sends the mapping to the node again. CompositionVisible sets
 * Visible on each item ForEach visits and then raises CompositionVisibleChanged. Scaling is
 * disabled by each constructor.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.LibEntities;
using QUADATO.Harness.Core.LibEntities.Enums;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [SerializedClass("r3_grompin")]
    public class R3DConnectionPin : R3DPinBase, IAssemblyMember
    {
        #region Values

        /// <summary>
        /// Holds the last value set; the getter does not read the items back.
        /// </summary>
        private bool _CompositionVisible;
        private PinMappingData _PinMapping;

        /// <summary>
        /// Raised on every set of CompositionVisible, even when the value does not change.
        /// </summary>
        public event EventHandler CompositionVisibleChanged;

        #endregion Values

        #region Properties

        [Editable(Name = "pgnCustProps", Description = "pgdCustProps", Category = "pgcCustProps", Editor = "QUADATO.Harness.AppCore.Controls.PECustomPCtrl, QUADATO.Harness.AppCore", Maximize = true)]
        public override PropertyList Properties
        {
            get 
            {
                // Each null-conditional link stops the chain, so a missing mapping, composition or
                // connection-point list, or an empty list, yields null here.
                var cp = _PinMapping?.Composition?.ConnPoints?.FirstOrDefault();
                if(cp != null)
                    return cp.Properties;

                // A new empty PropertyList is returned on each such call and is not kept.
                return new PropertyList();
            }
            set 
            {
                // Only the first connection point takes the value. If there is none, the value is
                // not stored, yet the mapping is still passed to the node below.
                var ap = _PinMapping?.Composition?.ConnPoints?.FirstOrDefault();
                if(ap != null)
                    ap.Properties = value;

                // Passes the current mapping, which may be null, to the scene node again.
                _SceneNode.SetData(_PinMapping, SceneNodeDataType.PinMappingData); 
            }
        }

        #endregion Properties

        #region ctors

        ///<summary>
        /// Use this constructor only for deserializing
        ///</summary>
        protected R3DConnectionPin()
        {
            // The parameterless constructor is the one used for deserializing, so loaded pins also
            // have Scale disabled.
            DisabledActions |= RenderableActionType.Scale;
        }

        public R3DConnectionPin(string guid, IRenderableParams param) : this()
        {
            SetID(guid);
            // The node comes from the loading context of the params.
            CreateNode(param.LoadingContext);
            _SceneNode.Flags |= SceneNodeFlags.Selectable | SceneNodeFlags.Highlightable;
            // Register runs last, after the ID, node and flags are in place.
            Register();
        }
        
        /// <summary>
        /// Chains to the base rather than this(), so it sets the Scale flag again. The pin type
        /// passed on is default(PinType).
        /// </summary>
        public R3DConnectionPin(Point3 center, float radius, Vector3 orientation, IRenderableParams param) 
            : base(center, radius, orientation, param, default(PinType))
        { 
            DisabledActions |= RenderableActionType.Scale;
        }

        #endregion ctors

        protected override RENDERABLE_TYPE RenderableType { get { return RENDERABLE_TYPE.r3_grompin; } }

        [Editable(Name = "pgnMapping", Description = "pgdMapping", Category = "pgcGeneral", Editor = "QUADATO.Harness.LibraryCore.PropEditors.ConnPointEditor, QUADATO.Harness.LibraryCore")]
        public PinMappingData PinMapping 
        {
            get { return _PinMapping; }
            set
            {
                _PinMapping = value;
                if (_PinMapping != null)
                {
                    // The back-reference lets code holding only the mapping reach this pin. A null
                    // mapping skips this step but is still passed to the node.
                    _PinMapping.CP = this;
                }
                _SceneNode.SetData(value, SceneNodeDataType.PinMappingData);
            }
        }

        [Editable(Name = "pgnCompos", Description = "pgdCompos", Category = "pgcGeneral")]
        [ForceLoad]
        public bool CompositionVisible 
        {
            get { return _CompositionVisible; }
            set 
            {
                _CompositionVisible = value;
                // Children follow the flag when it is set, not when it is read.
                ForEach(B => 
                { B.Visible = value; });
                // Raised after the items are updated, so handlers see the new visibility.
                if(CompositionVisibleChanged != null)
                    CompositionVisibleChanged(this, EventArgs.Empty);
            }
        }
        public override bool ShowProperty(string name)
        {
            switch (name)
            {
                // Hidden from the property grid even though the property carries Editable; every
                // other name is left to the base.
                case "CompositionVisible":
                    return false;
                default:
                    return base.ShowProperty(name);
            }
        }
    }

    /// <summary>
    /// Plain holder for the library mapping, the graphics control and the composition. The
    /// parameterless constructor leaves every field null.
    /// </summary>
    [SerializedClass("pinmapping")]
    public class PinMappingData
    {
        ///<summary>
        /// The whole lib mapping
        ///</summary>
        public AsmMpList PinMapping;

        ///<summary>
        /// The graphics control where the relevant renderable is displayed
        ///</summary>
        public IGraphicsControl GrControl;

        ///<summary>
        /// The composition where the relevant renderable is displayed
        ///</summary>
        public Composition Composition;

        /// <summary>
        /// Not set by either constructor; R3DConnectionPin.PinMapping fills it in.
        /// </summary>
        public R3DConnectionPin CP;

        public PinMappingData() {}

        public PinMappingData(AsmMpList pm, IGraphicsControl grControl, Composition cmp)  
        {
            PinMapping = pm;
            GrControl = grControl;
            Composition = cmp;
        }
    }
}
