/*
 * A single validation check that returns a Boolean.
 */
using System;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    public interface IDataValidator
    {
        Boolean ValidateData();
    }
}
