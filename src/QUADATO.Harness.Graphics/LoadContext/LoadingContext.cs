/*
 * Owns five per-context caches (nodes, geometries, styles, images, textures), each built with a
 * function that picks the matching deserialize method from a serializer. Style lookups first go
 * through a material cache and pluggable resolvers, and fall back to the serializer only when no
 * style is produced. Scene loaders registered with a lifetime are pruned each time
 * TestRegisteredSerializers runs. Dispose optionally disposes every cached item, then always
 * empties all caches. MoveTo reuses this by moving the items first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.IoC;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Interfaces;
using QUADATO.Harness.Graphics.Serializers;
using QUADATO.Harness.Graphics.Textures;

namespace QUADATO.Harness.Graphics.LoadContext
{
    public class LoadingContext : IDisposable, IIdentifiableG, INameable
    {
        public SceneNodeManager NodeCache { get; private set; }
        public GeometryManager GeometryCache { get; private set; }
        public StyleManager StyleCache { get; private set; }
        public BitmapImageManager ImageCache { get; private set; }
        public TextureManager TextureCache { get; private set; }
        public Guid ID { get; private set; }
        public IMaterialStyleResolver InstanceMaterialResolver { get; set; }
        /// <summary>
        /// Defaults to false, so unless it is set, Dispose only empties the caches and leaves the
        /// items alive.
        /// </summary>
        public bool DisposeItems { get; set; }
        public string Name { get; set; }
        private bool _disposed;

        public LoadingContext(string name)
        {
            Name = name;
            ID = Guid.NewGuid();
            NodeCache = new SceneNodeManager(this);
            GeometryCache = new GeometryManager(this, serializer => serializer.DeseralizeGeometry);
            StyleCache = new StyleManager(this, StyleResolverFunction);
            ImageCache = new BitmapImageManager(this, serializer => serializer.DeserializeImage);
            // ImageCache must exist before this line, because TextureManager receives it directly.
            TextureCache = new TextureManager(this, serializer => serializer.DeserializeTexture, ImageCache);
            this.LogConstructor();
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this is ready despite being
        /// declared below it.
        /// </summary>
        private readonly MaterialCache _materialCache = new MaterialCache();

        private Func<Guid, Style> StyleResolverFunction(ISceneNodeDeSerializer ser)
        {
            // Example: if styleId has no cached material id, the material cache is rebuilt from
            // every node and queried again. If an id is then found, the instance resolver is tried
            // first, then the IoC-registered resolvers. A non-null style is cached as
            // styleId→materialId and returned. Otherwise the serializer deserializes the style.
            return styleId =>
            {
                {
                    var materialID = _materialCache.GetMaterialId(styleId);
                    if (materialID == null)
                    {
                        _materialCache.LoadMaterialCacheFromNodes(NodeCache.Values);
                        materialID = _materialCache.GetMaterialId(styleId);
                    }

                    if (materialID != null)
                    {
                        Style style = null;
                        if (InstanceMaterialResolver != null)
                            style = InstanceMaterialResolver.GetStyleFromMaterialId(this, materialID, styleId);
                        if (style == null)
                            style = SimpleIoCContainer.GetInstances<IMaterialStyleResolver>()
                                        .ToList()
                                        .Select(x => x.GetStyleFromMaterialId(this, materialID, styleId))
                                        .FirstOrDefault();
                        if (style != null)
                        {
                            _materialCache.SetCachedValue(styleId, materialID);
                            return style;
                        }
                    }
                }

                // With a null serializer the result is null.
                return ser?.DeserializeStyle(styleId);
            };
        }


        /// <summary>
        /// Appends the number of already-disposed items to the message so the assertion shows how
        /// many were found.
        /// </summary>
        private static void AssertAlreadyDisposed<T>(Manager<T> manager, string message) where T : DisposableIdentifiable
        {
            RedPillMod.Assert(!manager.Values.Any(n => n.IsDisposed), "jane.doe",
                message + "Object count = " + manager.Values.Where(n => n.IsDisposed).Count(), true);
        }

        /// <summary>
        /// Static, so one factory is shared by every LoadingContext. It stays null until something
        /// assigns it.
        /// </summary>
        private static Func<LoadingContext> _func;

        public static Func<LoadingContext> GetLoadingContextFunc
        {
            get { return _func; }
            set { _func = value; }
        }


        /// <summary>
        /// Moves all content to other context way how to destroy LoadingContext, but keep all the content for using 
        /// </summary>
        public void MoveTo(LoadingContext otherContext)
        {
            // Items are registered in the target first, before this context is disposed.
            NodeCache.Values.ForEach(n => otherContext.NodeCache.Register(n));
            GeometryCache.Values.ForEach(n => otherContext.GeometryCache.Register(n));
            TextureCache.Values.ForEach(n => otherContext.TextureCache.Register(n));
            ImageCache.Values.ForEach(n => otherContext.ImageCache.Register(n));
            StyleCache.Values.ForEach(n => otherContext.StyleCache.Register(n));

            // Turning item disposal off makes the Dispose below only clear this context's caches,
            // so the moved items stay usable in otherContext.
            DisposeItems = false;
            this.Dispose();
        }

        private class SerializerInfo
        {
            public SerializerLifetime Lifetime;
            public ISceneLoader SceneLoader;
            /// <summary>
            /// Consulted only for the Custom lifetime; returning false releases the loader.
            /// </summary>
            public Predicate<ISceneLoader> KeepAliveTest;
        }

        private List<SerializerInfo> _serializers = new List<SerializerInfo>();

        private HashSet<ISceneLoader> _loaders=
            new HashSet<ISceneLoader>();

        public IEnumerable<ISceneNodeDeSerializer> ActiveSerializers
            => _serializers.Select(s => s.SceneLoader.Serializer);

        public void RegisterSerializer(ISceneLoader ser, SerializerLifetime life,
            Predicate<ISceneLoader> keepAlivetest = null)
        {
            // IsRegistered lives on the loader itself, so a loader already held by any context is
            // silently ignored here.
            if (ser.IsRegistered || _loaders.Contains(ser))
                return;
            _serializers.Add(new SerializerInfo()
            {
                Lifetime = life,
                SceneLoader = ser,
                KeepAliveTest = keepAlivetest
            });
            ser.IsRegistered = true;
        }

        public void TestRegisteredSerializers(bool disposingControl)
        {
            // The list is iterated over a copy because entries are removed inside the loop.
            foreach (var s in _serializers.ToArray())
            {
                // NextUpdate loaders are released on every call. Control loaders are released only
                // when disposingControl is true. Custom loaders are released once their predicate
                // returns false. Any other lifetime is kept.
                if ((s.Lifetime == SerializerLifetime.NextUpdate) ||
                    (s.Lifetime == SerializerLifetime.Control && disposingControl) ||
                    ((s.Lifetime == SerializerLifetime.Custom) && !s.KeepAliveTest(s.SceneLoader))
                )
                {
                    _loaders.Remove(s.SceneLoader);
                    _serializers.Remove(s);
                    // The flag is reset before disposal so the same loader object would pass the
                    // check in RegisterSerializer again.
                    s.SceneLoader.IsRegistered = false;
                    s.SceneLoader.Dispose();
                    s.KeepAliveTest = null;
                    s.SceneLoader = null;
                }
            }
        }

        public void Dispose()
        {
            
            // Repeated calls do nothing after the first one.
            if (_disposed) return;
            _disposed = true;
            this.LogDispose();

            if (DisposeItems)
            {
                AssertAlreadyDisposed(NodeCache,
                    $"LoadingContext[{Name}].Dispose(): Some Nodes seems already disposed");
                AssertAlreadyDisposed(GeometryCache,
                    $"LoadingContext[{Name}].Dispose(): Some Geomertries seems already disposed");
                AssertAlreadyDisposed(StyleCache,
                    $"LoadingContext[{Name}].Dispose(): Some Styles seems already disposed");
                AssertAlreadyDisposed(TextureCache,
                    $"LoadingContext[{Name}].Dispose(): Some Textures seems already disposed");
                AssertAlreadyDisposed(ImageCache,
                    $"LoadingContext[{Name}].Dispose(): Some Images seems already disposed");

                // Each cache is walked over a copy, since disposing an item may change the cache.
                // Nodes go first, then geometries, styles, textures and images.
                NodeCache.Values.ToArray().ForEach(n=>n.Dispose());
                GeometryCache.Values.ToArray().ForEach(n => n.Dispose());
                StyleCache.Values.ToArray().ForEach(n => n.Dispose());
                TextureCache.Values.ToArray().ForEach(n => n.Dispose());
                ImageCache.Values.ToArray().ForEach(n => n.Dispose());
            }
            // Clearing happens whether or not the items were disposed, which is what lets MoveTo
            // hand the items off.
            NodeCache.Clear();
            GeometryCache.Clear();
            StyleCache.Clear();
            TextureCache.Clear();
            ImageCache.Clear();
            _materialCache.Clear();
        }
    }
}
