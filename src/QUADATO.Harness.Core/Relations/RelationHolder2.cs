using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Core.Relations
{
    /// <summary>
    /// Holds the master-slave relations of a scene as pairs of relation ends.
    /// </summary>
    [SerializedClass("relholder2")]
    public class RelationHolder2
    {
        [Serialized("masters")]
        private List<IRelation> _masters = new List<IRelation>();

        [Serialized("slaves")]
        private List<IRelation> _slaves = new List<IRelation>();

        /// <summary>Adds the relation between the master end and the slave end.</summary>
        public void AddRelation(IRelation master, IRelation slave)
        {
            _masters.Add(master);
            _slaves.Add(slave);
        }

        /// <summary>Whether the object takes part in any relation (as master or slave).</summary>
        public bool HasRelations(string id)
        {
            return _masters.Any(r => r.ID == id) || _slaves.Any(r => r.ID == id);
        }

        /// <summary>
        /// The slave ends of the relations whose master is the object; with <paramref name="recursive"/> also the slaves of those slaves.
        /// </summary>
        public IEnumerable<IRelation> GetSlaves(string id, bool recursive)
        {
            return Collect(id, _masters, _slaves, recursive);
        }

        /// <summary>
        /// The master ends of the relations whose slave is the object; with <paramref name="recursive"/> also the masters of those masters.
        /// </summary>
        public IEnumerable<IRelation> GetMasters(string id, bool recursive)
        {
            return Collect(id, _slaves, _masters, recursive);
        }

        /// <summary>Gives the relation ends the new identifiers of renumbered objects (old id to new id).</summary>
        public void ReNumber(Dictionary<string, string> ids)
        {
            foreach (IRelation r in _masters.Concat(_slaves))
            {
                if (r.ID != null && ids.TryGetValue(r.ID, out string newId))
                {
                    r.ID = newId;
                }
            }
        }

        private static List<IRelation> Collect(string id, List<IRelation> from, List<IRelation> to, bool recursive)
        {
            var result = new List<IRelation>();
            var visited = new HashSet<string> { id };
            var pending = new Queue<string>();
            pending.Enqueue(id);
            while (pending.Count > 0)
            {
                string current = pending.Dequeue();
                for (int i = 0; i < from.Count; i++)
                {
                    if (from[i].ID != current)
                    {
                        continue;
                    }
                    result.Add(to[i]);
                    if (recursive && visited.Add(to[i].ID))
                    {
                        pending.Enqueue(to[i].ID);
                    }
                }
            }
            return result;
        }
    }
}
