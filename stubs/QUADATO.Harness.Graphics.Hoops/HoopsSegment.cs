// Stands in for the HOOPS renderer plug-in (QUADATO.Harness.Graphics.Hoops.dll), which is not rebuilt.
using System.Collections.Generic;
using QUADATO.Harness.Core;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Hoops
{
    /// <summary>
    /// A segment of the stand-in renderer: the primitives inserted into it and the attributes set on it.
    /// </summary>
    public class HoopsSegment
    {
        /// <summary>Colours by graphics type.</summary>
        public Dictionary<GRAPH_TYPE, FlexColor> Colors = new Dictionary<GRAPH_TYPE, FlexColor>();

        /// <summary>Graphics types switched off.</summary>
        public GRAPH_TYPE Hidden = GRAPH_TYPE.NONE;

        /// <summary>Creates a segment under the given key.</summary>
        public HoopsSegment(long key)
        {
            Key = key;
        }

        /// <summary>Key of the segment (the renderable's GS_ID).</summary>
        public long Key { get; set; }

        /// <summary>Key of the parent segment; 0 for a top segment.</summary>
        public long ParentKey { get; set; }

        /// <summary>Description of the segment (the renderable's identifier).</summary>
        public string Name { get; set; }

        /// <summary>Inserted primitives.</summary>
        public List<HoopsPrimitive> Primitives { get; } = new List<HoopsPrimitive>();

        /// <summary>Modelling matrix.</summary>
        public Matrix4 Matrix { get; set; } = Matrix4.Identity;

        /// <summary>Line width.</summary>
        public float LineWidth { get; set; } = 1f;

        /// <summary>Whether the line width scales with the zoom.</summary>
        public bool LineWidthZoomable { get; set; }

        /// <summary>Line pattern.</summary>
        public LPattern LinePattern { get; set; }

        /// <summary>Line start cap.</summary>
        public LCap StartCap { get; set; }

        /// <summary>Line end cap.</summary>
        public LCap EndCap { get; set; }

        /// <summary>Edge width.</summary>
        public float EdgeWidth { get; set; } = 1f;

        /// <summary>Edge pattern.</summary>
        public EPattern EdgePattern { get; set; }

        /// <summary>Face pattern.</summary>
        public FPattern FacePattern { get; set; }

        /// <summary>Drawing priority.</summary>
        public int Priority { get; set; }

        /// <summary>Selectability.</summary>
        public GraphicsLibrary.SegSelectability Selectability { get; set; }

        /// <summary>Font of text inserted next.</summary>
        public FlexFont Font { get; set; } = FlexFont.Default;

        /// <summary>Text rotation in degrees.</summary>
        public float TextRotation { get; set; }

        /// <summary>Text path direction.</summary>
        public Vector3 TextPath { get; set; } = Vector3.UnitX;

        /// <summary>Horizontal text alignment.</summary>
        public TxtHLocation TextHLocation { get; set; }

        /// <summary>Vertical text alignment.</summary>
        public TxtVLocation TextVLocation { get; set; }

        /// <summary>Marker size.</summary>
        public float MarkerSize { get; set; } = 1f;

        /// <summary>Marker symbol.</summary>
        public MSymbol MarkerSymbol { get; set; }

        /// <summary>Clip region; null when none.</summary>
        public Point3[] ClipRegion { get; set; }

        /// <summary>Whether the segment keeps its size when zooming.</summary>
        public bool NonScalable { get; set; }

        /// <summary>Whether the primitives were tesselated into shells.</summary>
        public bool Tesselated { get; set; }

        /// <summary>Whether the given graphics types are visible.</summary>
        public bool IsVisible(GRAPH_TYPE type)
        {
            return (Hidden & type) == 0;
        }

        /// <summary>The colour set for the given types (a colour set for them alone before one set for all), or invalid.</summary>
        public FlexColor GetColor(GRAPH_TYPE type)
        {
            foreach (KeyValuePair<GRAPH_TYPE, FlexColor> c in Colors)
            {
                if (c.Key != GRAPH_TYPE.ALL && (c.Key & type) != 0)
                {
                    return c.Value;
                }
            }
            return Colors.TryGetValue(GRAPH_TYPE.ALL, out FlexColor all) ? all : FlexColor.Invalid;
        }

        /// <summary>Copies primitives and attributes from another segment.</summary>
        public void CopyFrom(HoopsSegment s)
        {
            Primitives.Clear();
            Primitives.AddRange(s.Primitives);
            Colors = new Dictionary<GRAPH_TYPE, FlexColor>(s.Colors);
            Hidden = s.Hidden;
            Matrix = s.Matrix;
            LineWidth = s.LineWidth;
            LineWidthZoomable = s.LineWidthZoomable;
            LinePattern = s.LinePattern;
            StartCap = s.StartCap;
            EndCap = s.EndCap;
            EdgeWidth = s.EdgeWidth;
            EdgePattern = s.EdgePattern;
            FacePattern = s.FacePattern;
            Priority = s.Priority;
            Font = s.Font;
            TextRotation = s.TextRotation;
            TextPath = s.TextPath;
            TextHLocation = s.TextHLocation;
            TextVLocation = s.TextVLocation;
            MarkerSize = s.MarkerSize;
            MarkerSymbol = s.MarkerSymbol;
            ClipRegion = s.ClipRegion;
            NonScalable = s.NonScalable;
        }
    }
}
