/*
 * A serializable renderable registered under the tag "r_ivs" and marked obsolete. It adds nothing
 * to BaseTransformRenderable_NI, and its only member is a parameterless constructor, which lets
 * the serializer create instances from stored data.
 */
using System;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.NonInclude {
    [Serializable]
    [SerializedClass( "r_ivs" )]
    [Obsolete]
    public class ImportedVectorSymbol : BaseTransformRenderable_NI{
        public ImportedVectorSymbol() {}
   
    }
}
