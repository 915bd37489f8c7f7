namespace QUADATO.Harness.MathLib.Interpolation.Flat
{
    /// <summary>
    /// Kind of a point of a flat cable: how the cable is folded, bent or split there.
    /// </summary>
    public enum FoldType
    {
        /// <summary>Plain point, the cable is bent around its width axis only.</summary>
        Plain = 0,
        /// <summary>Single fold, the outgoing part lies above the incoming one.</summary>
        SingleFoldUp = 1,
        /// <summary>Single fold, the outgoing part lies below the incoming one.</summary>
        SingleFoldDown = 2,
        /// <summary>Double fold upwards (same side stays up).</summary>
        DoubleFoldUp = 3,
        /// <summary>Double fold downwards (same side stays up).</summary>
        DoubleFoldDown = 4,
        /// <summary>Fork of the old data: several branches leave the point side by side.</summary>
        Fork = 5,
        /// <summary>Split point: branches leave the point side by side.</summary>
        Split = 6,
        /// <summary>Edge point (a plain point that may become a split point).</summary>
        Edge = 7,
        /// <summary>Fixed point where sub-branches are attached.</summary>
        FixPoint = 8,
        /// <summary>Special point whose type can't be changed.</summary>
        Special = 9,
        /// <summary>Start or end of the whole cable.</summary>
        Terminal = 10,
        /// <summary>2D drawing: no fold.</summary>
        Normal = 11,
        /// <summary>2D drawing: fold to the upper left.</summary>
        LeftUp = 12,
        /// <summary>2D drawing: fold to the upper right.</summary>
        RightUp = 13,
        /// <summary>2D drawing: bracket (double) fold.</summary>
        Bracket = 14,
        /// <summary>2D drawing: cable turned over.</summary>
        Inverted = 15
    }
}
