/*
 * A root symbol for imported vector content whose appearance values are derived from its children.
 * Colour, pattern and the width holder are read from the children, while a width assignment is
 * also copied down to every 2D sync child. A flip is passed to each 2D sub-symbol with its centre
 * mapped back through the inverse of the symbol's own transform. Key points are gathered from the
 * sub-entities of the sub-symbols and reduced to the extreme ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Graphics.Geometrics.Geometries;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Nailboard;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable]
    [SerializedClass("r2_isym")]
    public class R2DImportedSymbol : R2DRootSymbol, IImportedVectorSymbol
    {
        public R2DImportedSymbol() : this(false)
        {
        }
        /// <summary>
        /// register decides whether Register is called; the parameterless constructor passes false,
        /// so it does not register.
        /// </summary>
        public R2DImportedSymbol(bool register)
        {
            ContentType = GRAPH_TYPE.ALL;
            if (register)
            {
                Register();
            }
            _childrenZOrder = true;
            this.AddRemovedField("mtbs", typeof(Matrix4));
        }

        [Editable(Name = "pgnColor", Description = "pgdColor", Category = "pgcAppearance")]
        public override RendColor ColorCMD => base.ColorCMD;

        public override FlexColor Color
        {
            get { return GetColorByChildren(); }
            set { base.Color = value; }
        }

        [Editable(Name = "pgnLinePattern", Description = "pgdLinePattern", Category = "pgcAppearance")]
        public override RendPattern PatternCMD => base.PatternCMD;

        public override LPattern Pattern
        {
            get { return GetPatternByChildren(); }
            set { base.Pattern = value; }
        }

        [Editable(Name = "pgnLineWidth", Description = "pgdLineWidth", Category = "pgcAppearance", UnitClass = UNIT_CLASS.LENGTH_SMALL)]
        public override RendWidth WidthCMD => base.WidthCMD;

        public override ValueHolder Width_VH
        {
            get { return GetWidthByChildren(); }
            set { base.Width_VH = value; }
        }

        public override float Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
                foreach (var item in _children)
                {
                    if (item is BaseTransform2DVHSyncRenderable)
                    {
                        ((BaseTransform2DVHSyncRenderable) item).Width = value;
                    }
                }
            }
        }

        protected override void Create()
        {
            base.Create();
            // After the base creates its content, the construction transform is reset to identity.
            Construction.Init(Matrix4.Identity);
        }
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
// reverse center, because groups flip own transformation appplied inversed
            foreach (var item in _children.OfType<IImportedVectorSubSymbol2D>())
            {
                // Example: if the symbol's transform translates by (10,0,0), a flip centre at
                // (15,0,0) becomes (5,0,0) in the children's frame.
                item.FlipPoints(flip, _pTransform.Matrix.Inverse() * center);
            }
        }

        protected override void CreateKeyPoints()
        {
            var ents = new List<BaseEntity>();
            // Sub-entities are collected from both the 2D sub-symbols and the graphics
            // sub-symbols, in that order.
            foreach (var item in Children.OfType<IImportedVectorSubSymbol2D>())
            {
                ents.AddRange(item.SubEntities);
            }
            foreach (var item in Children.OfType<ImportedVectorSubSymbolGraphics>())
            {
                ents.AddRange(item.SubEntities);
            }
            var points = new Point3List();
            // containsArc is true as soon as one entity is not an EntEllipticalArc, and then every
            // elliptical arc is skipped. For a line plus an arc only the line's key points count;
            // for two arcs alone both arcs count.
            var containsArc = ents.Any(ent => !(ent is EntEllipticalArc));
            foreach (var item in ents)
            {
                if (containsArc && item is EntEllipticalArc) continue;
                points.AddRange(item.CreateKeyPoints());
            }
            // Replaces _KeyPoints rather than appending, keeping only the extreme points of the
            // collected set.
            _KeyPoints = new Point3List(FindExtremeKeyPoints(points));
        }
    }
}
