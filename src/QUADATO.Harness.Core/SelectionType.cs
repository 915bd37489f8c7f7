using System;

namespace QUADATO.Harness.Core
{
    /// <summary>
    /// What a selection picks: whole entities or their planes, edges or vertices (flags).
    /// </summary>
    [Flags]
    public enum SelectionType
    {
        None = 0,
        Entity = 1,
        Plane = 2,
        Edge = 4,
        Vertex = 8
    }
}
