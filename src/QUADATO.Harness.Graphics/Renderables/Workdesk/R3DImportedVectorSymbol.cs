/*
 * An imported vector symbol in the 3D workdesk, whose displayed size is its original size times
 * Scale. The original width and height live in a VectorSymbolNodeData attached to the scene node.
 * SetOriginalSize measures them from the bounding box and mirrors them into serialized fields, and
 * AfterDeserialize writes those fields back onto the node. Add converts sub-symbols of the older
 * type into 3D counterparts before adding them.
 */
using System;
using System.Linq;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Workdesk
{
    [Serializable]
    [SerializedClass("r3_vectorSmbl")]
    public class R3DImportedVectorSymbol : R3DBaseTransformRenderable, IImportedVectorSymbol
    {      
        /// <summary>
        /// The scene-node payload holding the original symbol size; its fields are set only through
        /// the constructor or by deserialization.
        /// </summary>
        [SerializedClass("r3_vectorSmbl_data")]
        public class VectorSymbolNodeData
        {
            [Serialized("w")] private readonly float _width;
            [Serialized("h")] private readonly float _height;

            public VectorSymbolNodeData()//empty ctor for deserialization, don't remove!
            {
            }

            public VectorSymbolNodeData(float width, float height)
            {
                _width = width;
                _height = height;
            }

            public float Width
            {
                get { return _width; }
            }

            public float Height
            {
                get { return _height; }
            }
        }

        /// <summary>
        /// A cached ratio where -1 means not yet computed; once set it is reused, so later changes
        /// to the node data are not reflected.
        /// </summary>
        private float _aratio = -1.0f;

        /// <summary>
        /// Mirrors the node data so the original size survives serialization; -1 means never
        /// measured.
        /// </summary>
        [Serialized("ow")] protected float _origW = -1.0f; // original width of imported symbol
        [Serialized("oh")] protected float _origH = -1.0f; // original height of imported symbol

        public R3DImportedVectorSymbol()
        {
        }

        public R3DImportedVectorSymbol(IRenderableParams param) : base(param)
        {
        }

        public float Width
        {
            // An original width of 50 with Scale.x at 2 gives 100.
            get { return Scale.x*OriginalWidth; }
            set
            {
                // Converts the requested width into an X scale, keeping Y and Z. The clamp turns
                // zero or negative widths into a scale of 1e-05, so a width of 0 never yields a
                // zero scale.
                float scale = value/OriginalWidth;

                if (scale < 1e-05f)
                {
                    scale = 1e-05f;
                }

                Scale = new Vector3(scale, Scale.y, Scale.z);
            }
        }

        public float OriginalWidth
        {
            get { return NodeData.Width; }
        }


        public float Height
        {
            get { return Scale.y*OriginalHeight; }
            set
            {
                // Same as Width, but for the Y scale.
                float scale = value/OriginalHeight;

                if (scale < 1e-05f)
                {
                    scale = 1e-05f;
                }

                Scale = new Vector3(Scale.x, scale, Scale.z);
            }
        }

        public float OriginalHeight
        {
            get { return NodeData.Height; }
        }

        public float Width2HeightRatio
        {
            get
            {
                if (_aratio < 0)
                {
                    // A 40 by 20 symbol gives 2.
                    _aratio = OriginalWidth/OriginalHeight;
                }

                return _aratio;
            }
        }

        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r3_vectorSmbl; }
        }

        private VectorSymbolNodeData NodeData
        {
            get
            {
                // Without a scene node the failure is reported and null is returned.
                if (Node == null)
                {
                    RedPillMod.FailByPET("DXF has no SceneNode !");
                    return null;
                }

                var res = Node.GetData<VectorSymbolNodeData>(SceneNodeDataType.VectorSymbol);

                // Missing data is reported, then replaced by a 1e-05 square so the size properties
                // can still compute.
                RedPillMod.Assert(res != null, "jane.doe", "DXF has no SceneNode data!", true);

                if (res == null)
                {
                    res = new VectorSymbolNodeData(1e-05f, 1e-05f); //fallback
                }

                return res;
            }
        }

        public void SetOriginalSize()
        {
            Box bb = BoundingBox;
            // Size is taken from the current bounding box; any extent that fails IsValid is
            // replaced by 1e-05.
            float w = bb.max.x - bb.min.x;
            float h = bb.max.y - bb.min.y;

            if (!w.IsValid())
            {
                w = 1e-05f;
            }

            if (!h.IsValid())
            {
                h = 1e-05f;
            }

            _origW = w;
            _origH = h;
            // Writes both the serialized fields and the node data, so that the two agree.
            Node.SetData(new VectorSymbolNodeData(w, h), SceneNodeDataType.VectorSymbol);
        }

        /// <summary>
        /// Updates the size of the vector symbol to correspond to the area entered by the user.
        /// </summary>
        /// <param name="origin">Origin point</param>
        /// <param name="diagonalPoint">Opposite point, only relevant to the area of the symbol, not the specific position of them</param>
        /// <param name="transform">Transform of the reference</param>
        [Obsolete]
        public void UpdateShapeFromDiagonal(Point3 origin, Point3 diagonalPoint, Matrix4 transform)
        {
            // Invalid points leave the scale unchanged.
            if (!origin.IsValid() || !diagonalPoint.IsValid())
            {
                return;
            }

            float width, height;
            // Passes the squared distance between the two points and the cached aspect ratio;
            // results near zero are ignored so the scale is never set from them.
            ImageBackground3D.ComputeDimensions(Math3D.DistanceSquared(origin, diagonalPoint), out width, out height, Width2HeightRatio);

            if (width.IsCloseToZero(1e-05f) || height.IsCloseToZero(1e-05f))
            {
                return;
            }

            // Z scale is reset to 1 while X and Y come from the computed size.
            Scale = new Vector3(width / OriginalWidth, height / OriginalHeight, 1f);
        }

        protected override void CreateKeyPoints()
        {
            Point3List points = new Point3List();
            _KeyPoints = new Point3List(BaseTransform2DVHSyncRenderable.FindExtremeKeyPoints(points));
        }

        public override bool Add(IRenderable inode)
        {
            // Sub-symbols of the older type are dispatched by concrete type (graphics, text, then
            // dimension) and rebuilt as 3D children under this symbol's parameters.
            if (inode is ImportedVectorSubSymbol)
            {
                //means this R3DvectorSymbol has subsymols from old version like  (R2DVectorSymbol)
                R3DImportedVectorSubSymbol child = null;
                var subSmblDim = inode as ImportedVectorSubSymbolDim;
                var subSmblText = inode as ImportedVectorSubSymbolText;
                var subSmblGraphics = inode as ImportedVectorSubSymbolGraphics;
                IRenderableParams parent = this.RenderableParams;

                if (subSmblGraphics is ImportedVectorSubSymbolGraphics)
                {
                    child = R3DImportedVectorSubSymbolGraphics.FromNIRenderable(subSmblGraphics, parent);
                }
                else if (subSmblText is ImportedVectorSubSymbolText)
                {
                    child = R3DImportedVectorSubSymbolText.FromNIRenderable(subSmblText, parent);
                }
                else if (subSmblDim is ImportedVectorSubSymbolDim)
                {
                    child = R3DImportedVectorSubSymbolDim.FromNIRenderable(subSmblDim, parent);
                }
                else
                {
                    // With an unknown type, child stays null and that null is what reaches
                    // base.Add below.
                    Log.Write("Conversion from Old 3D DXF to includes: unknown renderable {0}".FormatMe(inode.GetType().Name));
                }

                if (child != null)
                {
                    // Each sub-entity of the old node is moved into the converted child.
                    foreach (BaseEntity subEntity in (inode as ImportedVectorSubSymbol).SubEntities)
                    {
                        child.Add(subEntity);
                    }
                }

                inode = child;
            }


            return base.Add(inode);
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();
            if (Node != null)
            {
                // Restores node data from the serialized fields, which still hold -1 if
                // SetOriginalSize never ran.
                Node.SetData(new VectorSymbolNodeData(_origW, _origH), SceneNodeDataType.VectorSymbol);
            }
        }
    }
}
