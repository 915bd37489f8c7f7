/*
 * A settable CompositionVisible flag with a matching change event.
 */
using System;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    public interface IAssemblyMember
    {
        Boolean CompositionVisible { get; set; }
        event EventHandler CompositionVisibleChanged;
    }
}
