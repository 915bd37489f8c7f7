/*
 * Rebuilds live objects from a tree of SerialNode values. ReadRoot either fills a caller-supplied
 * target or hands off to Read, which switches on the node kind and recurses through ReadArray,
 * ReadParsed, ReadObject and FillObject. Every array and reference-type object is stored in
 * _objects under its node Id before its children are read, so a later Ref node with that Id
 * resolves to the same instance, even inside its own subtree. Because _objects lives as long as
 * the reader, ids are shared by all calls on one instance. In strict mode unknown keys, unknown
 * types and missing required keys throw; otherwise they fall back to null, the raw value, or are
 * skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using QUADATO.Harness.Common.Persistence.Reflection;

namespace QUADATO.Harness.Common.Persistence.Serialization
{
    /// <summary>
    /// Builds objects back from <see cref="SerialNode"/>s. Keys that no member carries go to the
    /// object's removed-field handler (<see cref="IWithRemovedFields"/>), or are skipped.
    /// Values of types that no longer exist are read as null.
    /// </summary>
    internal class GraphReader
    {
        /// <summary>
        /// Node Id to built instance; filled before members or items are read so that cyclic Ref
        /// nodes find their partly built owner.
        /// </summary>
        private readonly Dictionary<int, object> _objects = new Dictionary<int, object>();
        private readonly bool _strict;

        /// <param name="strict">Throw on unknown keys, unknown types and missing required keys.</param>
        public GraphReader(bool strict)
        {
            _strict = strict;
        }

        /// <summary>Reads a value; <paramref name="target"/> (if not null) receives the members of the root object.</summary>
        public object ReadRoot(SerialNode node, object target)
        {
            // Only an Object node fills the target; for any other kind, or a null target, the
            // target is ignored and a new value is built.
            if (target != null && node.Kind == SerialNodeKind.Object)
            {
                // The class info comes from the target's runtime type, so the node's own TypeName
                // is not consulted on this path.
                ClassSerializationInfo info = ClassSerializationInfoCollection.Instance.GetByType(target.GetType());
                return FillObject(node, info, target);
            }
            // With no expected type, an Object node that has no TypeName resolves to no type and
            // goes through Unknown.
            return Read(node, (Type)null);
        }

        /// <summary>
        /// Reads a value held by a member, item or element of type <paramref name="expected"/>
        /// (the type of nodes written without a type name).
        /// </summary>
        public object Read(SerialNode node, Type expected)
        {
            if (expected != null)
            {
                // Unwraps Nullable so that, for example, an expected int? becomes int and enum or
                // struct nodes written without a type name still find their type.
                expected = Nullable.GetUnderlyingType(expected) ?? expected;
            }
            switch (node.Kind)
            {
                case SerialNodeKind.Null:
                    return null;
                case SerialNodeKind.Value:
                    // Plain and byte values come back as stored; fitting them to the member type
                    // is left to the caller's TryConvert.
                    return node.Value;
                case SerialNodeKind.Bytes:
                    return node.Value;
                case SerialNodeKind.Enum:
                    {
                        // A type name in the node wins over the expected type, e.g. for an enum
                        // held in a member declared as object.
                        Type type = node.TypeName != null ? TypeNames.Resolve(node.TypeName) : expected;
                        if (type == null || !type.IsEnum)
                        {
                            // In lenient mode the raw stored number is returned in place of the
                            // enum.
                            return Unknown(node.TypeName, node.Value);
                        }
                        return Enum.ToObject(type, node.Value);
                    }
                case SerialNodeKind.Image:
                    using (var ms = new MemoryStream((byte[])node.Value))
                    using (Image img = Image.FromStream(ms))
                    {
                        // new Bitmap copies the pixels, so the result stays usable after the
                        // stream and the decoded image are disposed at the end of the using
                        // blocks.
                        return new Bitmap(img);
                    }
                case SerialNodeKind.Type:
                    return TypeNames.Resolve((string)node.Value);
                case SerialNodeKind.Ref:
                    {
                        object obj;
                        // A Ref whose Id has not been registered, including the Id of a struct,
                        // reads as null even in strict mode.
                        return _objects.TryGetValue(node.Id, out obj) ? obj : null;
                    }
                case SerialNodeKind.Array:
                    return ReadArray(node, expected);
                case SerialNodeKind.Parsed:
                    return ReadParsed(node);
                case SerialNodeKind.Object:
                    return ReadObject(node, expected);
                default:
                    throw new SerializationException("Unknown node kind " + node.Kind);
            }
        }

        private object ReadArray(SerialNode node, Type expected)
        {
            // Element type order: the stream's type name, then the expected array's element type,
            // then object; e.g. expected int[] with no name gives int, and a non-array expected
            // type gives object.
            Type elementType = (node.TypeName != null ? TypeNames.Resolve(node.TypeName) : expected?.GetElementType()) ?? typeof(object);
            Array array = Array.CreateInstance(elementType, node.Items.Count);
            // Registered before the items are read, so an item that refers back to this array gets
            // this instance.
            _objects[node.Id] = array;
            for (int i = 0; i < node.Items.Count; i++)
            {
                object item;
                // An item whose conversion fails keeps the element type's default at that index.
                if (ValueConverter.TryConvert(Read(node.Items[i], elementType), elementType, out item))
                {
                    array.SetValue(item, i);
                }
            }
            return array;
        }

        private object ReadParsed(SerialNode node)
        {
            // Parsed nodes are looked up by class tag first, and only then by resolving the tag as
            // a type name.
            ClassSerializationInfo info = ClassSerializationInfoCollection.Instance.GetByClassTag(node.TypeName);
            if (info == null)
            {
                Type type = TypeNames.Resolve(node.TypeName);
                info = type != null ? ClassSerializationInfoCollection.Instance.GetByType(type) : null;
            }
            if (info == null || info.Parser == null)
            {
                return Unknown(node.TypeName, null);
            }
            // The text form goes to ParseObject and the binary form to DecodeObject, matching the
            // two forms a Parsed node can carry.
            return node.Value is string ? info.Parser.ParseObject((string)node.Value) : info.Parser.DecodeObject((byte[])node.Value);
        }

        private object ReadObject(SerialNode node, Type expected)
        {
            Type type = node.TypeName != null ? TypeNames.Resolve(node.TypeName) : expected;
            // Abstract classes and interfaces cannot be instantiated, so they count as unknown
            // types.
            if (type == null || type.IsAbstract || type.IsInterface)
            {
                return Unknown(node.TypeName, null);
            }
            ClassSerializationInfo info = ClassSerializationInfoCollection.Instance.GetByType(type);
            return FillObject(node, info, info.CreateInstance());
        }

        private object FillObject(SerialNode node, ClassSerializationInfo info, object obj)
        {
            // Boxed structs are not registered, since only reference types can be shared through
            // Ref nodes.
            if (!info.Type.IsValueType)
            {
                _objects[node.Id] = obj;
            }
            var custom = obj as ICustomSerializable;
            // BeforeDeserialize runs before any member is set; AfterDeserialize runs only after
            // members and collection items are all in place.
            custom?.BeforeDeserialize();
            // Keys actually consumed, used for the required-key check in strict mode.
            var read = new HashSet<string>();
            foreach (KeyValuePair<string, SerialNode> kvp in node.Members)
            {
                SerializedMemberInfo member = info.GetMember(kvp.Key);
                // A member without a setter falls through like an unknown key, so in strict mode
                // it throws unless the removed-field handler claims it.
                if (member != null && member.CanWrite)
                {
                    object value;
                    // When conversion fails the member keeps its current value, but the key still
                    // counts as read.
                    if (ValueConverter.TryConvert(Read(kvp.Value, member.MemberType), member.MemberType, out value))
                    {
                        member.SetValue(obj, value);
                    }
                    read.Add(kvp.Key);
                    continue;
                }
                IVersionDeserializer removed = (obj as IWithRemovedFields)?.RemovedFieldHandler;
                if (removed != null && removed.IsRemovedField(kvp.Key))
                {
                    // A removed key's value is read with the type the handler declares for it.
                    removed.HandleField(kvp.Key, Read(kvp.Value, removed.GetFieldType(kvp.Key)));
                }
                else if (_strict)
                {
                    throw new SerializationException("Unknown key '" + kvp.Key + "' of " + info.Type.FullName);
                }
            }
            if (_strict)
            {
                foreach (SerializedMemberInfo member in info.Members)
                {
                    if (member.IsRequired && !read.Contains(member.Key))
                    {
                        throw new SerializationException("Required key '" + member.Key + "' of " + info.Type.FullName + " is missing");
                    }
                }
            }
            // The collection is cleared first, so a target's existing items are replaced, not
            // added to; a List node on a non-collection type has its items ignored.
            if (node.CollectionKind == SerialCollectionKind.List)
            {
                Type itemType;
                if (CollectionHelper.IsCollection(info.Type, out itemType))
                {
                    CollectionHelper.Clear(obj, itemType);
                    foreach (SerialNode item in node.Items)
                    {
                        object value;
                        if (ValueConverter.TryConvert(Read(item, itemType), itemType, out value))
                        {
                            CollectionHelper.Add(obj, itemType, value);
                        }
                    }
                }
            }
            else if (node.CollectionKind == SerialCollectionKind.Dictionary && obj is IDictionary)
            {
                Type keyType, valueType;
                CollectionHelper.GetDictionaryTypes(info.Type, out keyType, out valueType);
                var dict = (IDictionary)obj;
                dict.Clear();
                // Items are flat key/value pairs and a trailing odd item is dropped: with 5 items,
                // pairs (0,1) and (2,3) are read and item 4 is ignored. Null keys and failed
                // conversions are skipped, and a repeated key keeps its last value through the
                // indexer.
                for (int i = 0; i + 1 < node.Items.Count; i += 2)
                {
                    object key, value;
                    if (ValueConverter.TryConvert(Read(node.Items[i], keyType), keyType, out key) && key != null
                        && ValueConverter.TryConvert(Read(node.Items[i + 1], valueType), valueType, out value))
                    {
                        dict[key] = value;
                    }
                }
            }
            custom?.AfterDeserialize();
            return obj;
        }

        private object Unknown(string typeName, object fallback)
        {
            if (_strict)
            {
                throw new SerializationException("Unknown type '" + typeName + "'");
            }
            return fallback;
        }
    }
}
