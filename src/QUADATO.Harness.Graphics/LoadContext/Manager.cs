/*
 * Keeps a registry of items keyed by their ID and looks up missing ones on demand. A lookup tries
 * the dictionary, then TryGetSpecialValue for items a subclass keeps elsewhere, then a
 * deserializer from the caller, then each active serializer of the LoadingContext, and it
 * registers what it finds. Subclasses hook OnAdd and OnRemove to attach items to the context or
 * detach them from it. Add throws on a taken ID, while Register and TryAdd hand back the item
 * already stored. The indexer getter, Add, Remove and Clear lock on the instance.
 */
using System.Collections;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.LoadContext
{
    using Serializers;
    using Geometrics;
    using QUADATO.Harness.Common;
    using QUADATO.Harness.Common.Extensions;
    using QUADATO.Harness.Common.Interfaces;
    using System;
    using System.Diagnostics;
    using System.Linq;
    public class Manager<T> : IEnumerable<KeyValuePair<Guid, T>> where T : class, IIdentifiableG
    {
        private readonly Dictionary<Guid, T> _dict;
        /// <summary>
        /// Turns a deserializer into its lookup by ID; null turns off the serializer fallback in
        /// LoaderFunc.
        /// </summary>
        private readonly Func<ISceneNodeDeSerializer, Func<Guid, T>> _getSharedDeserMethod;

        protected LoadingContext LoadingContext { get; set; }

        internal Manager(LoadingContext ctx, Func<ISceneNodeDeSerializer, Func<Guid, T>> getSharedDeserMethod)
        {
            _dict = new Dictionary<Guid, T>();
            LoadingContext = ctx;
            _getSharedDeserMethod = getSharedDeserMethod;
        }

        public T Register(T data)
        {
            // Null is only reported through RedPillMod.Fail and yields null, whereas Add throws.
            if (data is null) { RedPillMod.Fail("dev.alpha", $"Registering null data in Manager. ", false); return null; }
            return TryAdd(data.ID, data);
        }

        public void Register(IEnumerable<T> data)
        {
            foreach (var x in data)
            {
                this.Register(x);
            }
        }

        internal void RegisterIfNotRegistered(IEnumerable<T> data)
        {
            foreach (var x in data)
            {
                this.TryAdd(x.ID, x);
            }
        }

        #region IEnumerable<KeyValuePair<Guid, T>> Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public IEnumerator<KeyValuePair<Guid, T>> GetEnumerator()
        {
            return _dict.GetEnumerator();
        }
        #endregion
        public IEnumerable<T> Values => _dict.Values;
        public IEnumerable<Guid> Keys => _dict.Keys;

        public T this[Guid key]
        {
            get
            {
                lock (this)
                {
                    return _dict.TryGetValue(key, out T res)
                    ? res
                    : TryGetSpecialValue(key, out res)
                    ? res
                    : default;
                }
            }
            set
            {
                // A null value fails the type test and removes key; otherwise the item is stored
                // under value.ID, not key, and only if nothing is found under that ID yet.
                if (value is T) TryAdd(value.ID, value);
                else Remove(key);
            }
        }

        /// <summary>
        ///  Register new item, remove old entry
        /// </summary>
        public void ReRegister(Guid old, T value)
        {
            // Removing straight from the dictionary skips OnRemove for the old entry, while Add
            // normally runs OnAdd and throws if value.ID is held by another entry.
            if (_dict.ContainsKey(old)) _dict.Remove(old);
            Add(value);
        }

        protected virtual void OnRemove(Guid key, T value) { }
        protected virtual void OnAdd(T value) { }

        public virtual T TryAdd(Guid key, T value)
        {
            // The indexer also sees TryGetSpecialValue results, so such an item is returned
            // instead of added; the check and Add each take the lock separately.
            var res = this[key];
            return (res is null) ? Add(value) : res;
        }

        public virtual bool Remove(Guid key)
        {
            lock (this)
            {
                if (!_dict.TryGetValue(key, out T value)) return false;
                _dict.Remove(key);
                // an item registered again under its new ID stays with this manager
                if (!(_dict.TryGetValue(value.ID, out T current) && ReferenceEquals(current, value))) OnRemove(key, value);
                return true;
            }
        }
        public virtual T Add(T value)
        {
            if (value is null) throw new ArgumentException("cannot add null value");
            lock (this)
            {
                if (_dict.ContainsKey(value.ID)) throw new ArgumentException($"Manager already contains item {value.ID}");
                _dict[value.ID] = value;
                OnAdd(value);
                return value;
            }
        }

        public void Clear()
        {
            lock (this)
            {
                if (_dict.Count == 0) return;
                // Each entry gets OnRemove before the dictionary is emptied.
                foreach (var i in _dict) OnRemove(i.Key, i.Value);
                _dict.Clear();
            }
        }


        public IEnumerable<T> Find(IEnumerable<Guid> ids, Func<ISceneNodeDeSerializer> getSerializer = null) => ids.Select(id => Find(id, getSerializer));
        public virtual T Find(Guid? id, Func<ISceneNodeDeSerializer> getSerializer)
        {
            if (!id.HasValue) return default;
            T res = this[id.Value];
            if (res != null) return res;
            // After a miss, the caller's deserializer is tried first and LoaderFunc over the
            // context's serializers second; a result is registered under its own ID, so later
            // lookups hit the dictionary.
            var ser = getSerializer?.Invoke();
            if (ser != null) res = _getSharedDeserMethod(ser)(id.Value);
            if (res is null) res = LoaderFunc(id.Value);
            if (res != null) TryAdd(res.ID, res);
            return res;
        }


        private T LoaderFunc(Guid id)
        {
            // Returns the first non-null result in serializer order; with no context or no
            // deserialization hook it returns null.
            if (LoadingContext is LoadingContext ctx && !(_getSharedDeserMethod is null))
            {
                foreach (var ser in ctx.ActiveSerializers)
                {
                    if (ser != null)
                    {
                        var res = _getSharedDeserMethod(ser)(id);
                        if (res != null) return res;
                    }
                }
            }

            return default;
        }

        public void DebugDisplayData()
        {
            _dict.ForEach(kv => Trace.WriteLine("{0}->{1}".FormatMe(kv.Key, kv.Value)));
        }

        protected virtual bool TryGetSpecialValue(Guid key, out T val)
        {
            val = default;
            return false;
        }
    }
}
