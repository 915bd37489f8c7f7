/*
 * Imports 3D files into scene nodes, with a sub-interface that adds progress reporting.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Serializers;
using System;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Interfaces
{
    public interface IImport3D : IExchange
    {
        /// <summary>
        /// Serializer and loader come from factory delegates, and the loader factory receives the
        /// serializer; saveBrep is optional and defaults to false.
        /// </summary>
        IEnumerable<SceneNode> Import3D(IList<string> paths, LoadingContext context, Style defaultStyle, Func<ISceneNodeSerializer> getSerializer, Func<ISceneNodeSerializer, ISceneLoader> getLoader, bool saveBrep = false);
    }

    public interface IImport3DWithProgressEvent : IImport3D
    {
        void SetShowProgress(bool showProgress);

        event EventHandler<Core.Events.MultiProgressChangedEventArgs> ProgressMade;
    }
}
