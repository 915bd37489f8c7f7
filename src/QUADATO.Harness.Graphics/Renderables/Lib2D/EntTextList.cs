/*
 * A serializable list of EntText items that can only be built from an existing sequence, since it
 * has no parameterless constructor.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable]
    [SerializedClass("e_textL")]
    public class EntTextList : List<EntText>
    {
        public EntTextList(IEnumerable<EntText> collection) : base(collection)
        {
        }
    }
}
