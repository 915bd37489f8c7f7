using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Graph;
using QUADATO.Harness.MathLib.Interpolation.Flat;
using BranchInfo = QUADATO.Harness.MathLib.Interpolation.Flat.BranchInfo;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries
{
    public abstract class FlatPathGraphMapperBase<T>
        where T : FlatPoint
    {
        /// <summary>
        /// The branch metadata is serialized directly, unlike the edge dictionaries of the derived
        /// class.
        /// </summary>
        [Serialized("bInfos")]
        protected Dictionary<string, BranchInfo> _branchInfo;


        /// <summary>
        /// Fügt einen Punkt einem bestehenden Pfad hinzu
        /// </summary>
        /// <param name="precedingPt">Der vorgängige Punkt</param>
        /// <param name="point2insert">Der einzufügende Punkt</param>
        /// <param name="succesivePt">Der nachfolgende Punkt</param>
        /// <param name="branch">Abschnicht zwischen dem eingefügt wird</param>
        /// <remarks>Es muss genau eines der zweiten Punkte angegeben werden. Im Falle eines leeren Graphen kann keiner der Punkte angegeben werden.</remarks>
        public abstract void InsertPoint(T precedingPt, T point2insert, T succesivePt, string branch = null);

        public abstract void RemovePoint(T point);
        public abstract BranchPointsBase GetBranchPoints(string branch);
        public abstract IEnumerable<string> GetBranches();
        public abstract void RemoveBranch(string id);
        public abstract void ReconnectStart(T prevBegin, T newBegin);
        public abstract void ReconnectEnd(T prevEnd, T newEnd);
        public abstract IEnumerable<T> GetAllPoints();
        public abstract IEnumerable<T> GetPrecedingPoints(T pt, string branch = null);

        public abstract IEnumerable<T> GetSuccessivePoints(T pt, string branch = null);

        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        protected FlatPathGraphMapperBase()
        {
            _branchInfo = new Dictionary<string, BranchInfo>();
        }

        public virtual void Clear()
        {
            _branchInfo.Clear();
        }

        public IEnumerable<BranchInfo> GetBranchInfos()
        {
            // Every listed branch needs a BranchInfo, otherwise the indexer throws
            // KeyNotFoundException.
            return GetBranches().Select(id => _branchInfo[id]);
        }

        public void AddBranchInfo(BranchInfo bi)
        {
            // A BranchInfo with the same ID replaces the earlier one.
            _branchInfo[bi.ID] = bi;
        }

        public bool HasAnyBranchInfo
        {
            // This tolerates a null dictionary as well as an empty one.
            get { return _branchInfo != null && _branchInfo.Count > 0; }
        }
    }
}
