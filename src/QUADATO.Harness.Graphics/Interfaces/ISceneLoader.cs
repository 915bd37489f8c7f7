/*
 * A disposable loader that is activated with a LoadingContext, prepares readers for shared
 * geometry, and exposes its deserializer and a settable registration flag.
 */
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Serializers;
using QUADATO.Harness.Graphics.Selection;
using System;

namespace QUADATO.Harness.Graphics.Interfaces
{
    public interface ISceneLoader : IDisposable
    {
        void Activate(LoadingContext context);

        Boolean IsNonInclude { get; }

        Boolean PrepareSharedGeometryReaders(SharedGeometryBase g);

        ISceneNodeDeSerializer Serializer { get; }

        bool IsRegistered { get; set; }
    }
}
