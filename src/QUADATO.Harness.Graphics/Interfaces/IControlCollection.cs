/*
 * Exposes a sequence of objects that each carry a graphics control.
 */
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Interfaces
{
    public interface IControlCollection
    {
        IEnumerable<IWithGraphicsControl> Views { get; }
    }
}
