using System.Collections.Generic;

namespace QUADATO.Harness.Core.Relations
{
    /// <summary>
    /// One end (master or slave) of a relation: the related object's identifier and the relation's settings.
    /// </summary>
    public interface IRelation
    {
        /// <summary>Identifier of the related object.</summary>
        string ID { get; set; }

        /// <summary>Kind of the relation.</summary>
        RelationType Type { get; }

        /// <summary>Order of the relation among the object's relations.</summary>
        int Order { get; set; }

        /// <summary>Actions passed on by the relation.</summary>
        List<RelationAction> RelationSupportedActions { get; set; }

        /// <summary>Custom data of the relation end.</summary>
        object Data { get; set; }

        /// <summary>The related object.</summary>
        object GetObject();

        /// <summary>A copy of the relation end.</summary>
        IRelation Clone();
    }
}
