/*
 * Keeps each geometry's LoadingContext back-reference in step with the cache that holds it: the
 * reference is set on add and cleared on remove.
 */
using System;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Serializers;

namespace QUADATO.Harness.Graphics.LoadContext
{
    public class GeometryManager : Manager<Geometry>
    {
        internal GeometryManager(LoadingContext ctx, Func<ISceneNodeDeSerializer, Func<Guid, Geometry>> getSharedDeserMethod)
            : base(ctx, getSharedDeserMethod)
        {
        }

        protected override void OnAdd(Geometry value)
        {
            value.LoadingContext = LoadingContext;
            base.OnAdd(value);
        }

        protected override void OnRemove(Guid key, Geometry value)
        {
            if (value == null) value = this[key];
            // The reference is cleared only if it still points here, so a geometry already
            // registered with another context (as MoveTo does) keeps that owner.
            if (value != null && value.LoadingContext == LoadingContext)
                value.LoadingContext = null;
            base.OnRemove(key, value);
        }
    }
}
