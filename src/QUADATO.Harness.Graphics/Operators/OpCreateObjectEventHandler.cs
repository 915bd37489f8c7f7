/*
 * An event handler that carries an IRenderable in OpCreateEventArgs.
 */
using QUADATO.Harness.Graphics.Renderables.Common;
using System;

namespace QUADATO.Harness.Graphics.Operators
{
    public delegate void OpCreateObjectEventHandler(Object sender, OpCreateEventArgs<IRenderable> e);
}
