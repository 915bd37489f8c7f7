using System;

namespace QUADATO.Harness.MathLib.Interpolation.Flat
{
    /// <summary>
    /// Information about one branch of a flat cable: its ID and which of the cable's wires
    /// it carries (StartIndex..StartIndex+Count-1 of TotalCount).
    /// </summary>
    [Serializable]
    public class BranchInfo
    {
        /// <summary>Creates an empty branch info (for deserialisation).</summary>
        public BranchInfo()
        {
        }

        /// <summary>Creates a branch info.</summary>
        public BranchInfo(string id, int startIndex, int count, int totalCount)
        {
            ID = id;
            StartIndex = startIndex;
            Count = count;
            TotalCount = totalCount;
        }

        /// <summary>ID of the branch.</summary>
        public string ID { get; set; }

        /// <summary>Index of the first wire of the branch.</summary>
        public int StartIndex { get; set; }

        /// <summary>Number of wires in the branch.</summary>
        public int Count { get; set; }

        /// <summary>Number of wires of the whole cable.</summary>
        public int TotalCount { get; set; }
    }
}
