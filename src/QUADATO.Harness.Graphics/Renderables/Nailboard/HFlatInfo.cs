using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;
using System;
using QUADATO.Harness.MathLib.Interpolation.Flat;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Class representing the Flat 2D info.
    /// </summary>
    [Serializable]
    [SerializedClass("hflatinfo")]
    public class HFlatInfo
    {
        /// <summary>
        /// The center.
        /// </summary>
        [SerializedAttribute("cpt")]
        private Point3 _center;

        /// <summary>
        /// The type.
        /// </summary>
        [SerializedAttribute("type")]
        private FoldType _type;

        /// <summary>
        /// The previous obesity.
        /// </summary>
        [SerializedAttribute("obst")]
        private float _prevObesity;

        /// <summary>
        /// The previous index.
        /// </summary>
        [SerializedAttribute("struct")]
        private int _prevInd;

        /// <summary>
        /// Gets the center.
        /// </summary>
        public Point3 Center
        {
            get
            {
                return _center;
            }
        }

        /// <summary>
        /// Gets the previous obesity.
        /// </summary>
        public float PrevObesity
        {
            get
            {
                return _prevObesity;
            }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        public FoldType Type
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// Gets the previous index.
        /// </summary>
        public int PrevInd
        {
            get
            {
                return _prevInd;
            }
        }

        /// <summary>
        /// Standard one.
        /// </summary>
        public HFlatInfo()
        { }

        /// <summary>
        /// Constructor for the flat infos.
        /// </summary>
        /// <param name="center">The center point.</param>
        /// <param name="type">The type.</param>
        /// <param name="prevObesity">The previous obesity.</param>
        /// <param name="prevIndex">The previous index.</param>
        public HFlatInfo(Point3 center, FoldType type, float prevObesity, int prevIndex)
        {
            // The fields are set only here; with no setters, the values change afterwards only
            // through deserialization.
            _center = center;
            _type = type;
            // Stored as given: no range check, so negative or NaN values pass through unchanged.
            _prevObesity = prevObesity;
            // The stored key for this field is "struct", so renaming the field leaves saved data
            // readable, but changing the attribute name does not.
            _prevInd = prevIndex;
        }
    }
}
