/*
 * Converts an object graph into a tree of SerialNode values that a codec later encodes. Write
 * dispatches on the runtime type: enums, simple values, Type, byte arrays and images become leaf
 * nodes, parser-backed types become Parsed nodes, and arrays and other objects become container
 * nodes whose contents are written recursively. One writer keeps a reference-identity map across
 * the whole walk, so a reference object seen again becomes a Ref node with its earlier id, which
 * also ends cycles. Type names are omitted when the runtime type equals the holder's declared
 * type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using QUADATO.Harness.Common.Persistence.Reflection;

namespace QUADATO.Harness.Common.Persistence.Serialization
{
    /// <summary>
    /// Turns an object graph into <see cref="SerialNode"/>s: tagged classes member by member (by key),
    /// other classes and structs field by field, collections item by item; repeated objects as references.
    /// </summary>
    internal class GraphWriter
    {
        /// <summary>
        /// Ids run from 1 upward in first-seen order and are never reused within one writer.
        /// </summary>
        private readonly Dictionary<object, int> _ids = new Dictionary<object, int>(new ReferenceComparer());

        public SerialNode Write(object value)
        {
            return Write(value, null);
        }

        /// <summary>Writes a value held by a member, item or element of type <paramref name="declared"/> (null: unknown).</summary>
        private SerialNode Write(object value, Type declared)
        {
            if (value == null)
            {
                return SerialNode.Null;
            }
            Type type = value.GetType();
            // A boxed int in an int? member counts as implied, but a subclass held in a base-typed
            // member keeps its type name.
            bool implied = declared != null && (declared == type || Nullable.GetUnderlyingType(declared) == type);
            if (type.IsEnum)
            {
                // Every enum is stored as long whatever its underlying type, so codecs see one
                // numeric form.
                return new SerialNode(SerialNodeKind.Enum) { TypeName = implied ? null : TypeNames.GetName(type), Value = EnumToLong(value) };
            }
            if (IsSimple(type))
            {
                return new SerialNode(SerialNodeKind.Value) { Value = value, TypeImplied = implied };
            }
            if (value is Type)
            {
                return new SerialNode(SerialNodeKind.Type) { Value = ((Type)value).AssemblyQualifiedName };
            }
            if (value is byte[])
            {
                // The clone keeps later changes to the source array out of the node.
                return new SerialNode(SerialNodeKind.Bytes) { Value = ((byte[])value).Clone() };
            }
            if (value is Image)
            {
                using (var ms = new MemoryStream())
                {
                    ((Image)value).Save(ms, ImageFormat.Png);
                    return new SerialNode(SerialNodeKind.Image) { Value = ms.ToArray() };
                }
            }
            ClassSerializationInfo info = type.IsArray ? null : ClassSerializationInfoCollection.Instance.GetByType(type);
            // Binary parser data is preferred over text. If the parser gives neither, the value
            // falls through to member-wise writing.
            if (info != null && info.SerializeType == SerializeType.Parser && info.Parser != null)
            {
                byte[] data = info.Parser.GetBinaryData(value);
                if (data != null)
                {
                    return new SerialNode(SerialNodeKind.Parsed) { TypeName = TypeNames.GetName(type), Value = data };
                }
                string text = info.Parser.GetParsableText(value);
                if (text != null)
                {
                    return new SerialNode(SerialNodeKind.Parsed) { TypeName = TypeNames.GetName(type), Value = text };
                }
            }
            // objects written by a parser are not shared: only arrays and member-wise objects get reference ids
            int id = 0;
            // Boxed structs get id 0 and are written again at each occurrence, because identity
            // has no meaning for them.
            if (!type.IsValueType)
            {
                if (_ids.TryGetValue(value, out id))
                {
                    return new SerialNode(SerialNodeKind.Ref) { Id = id };
                }
                // The id is registered before the contents are written, so a member pointing back
                // to this object yields a Ref instead of endless recursion.
                id = _ids.Count + 1;
                _ids.Add(value, id);
            }
            if (type.IsArray)
            {
                return WriteArray((Array)value, id, implied);
            }
            return WriteObject(value, info, id, implied);
        }

        private SerialNode WriteArray(Array array, int id, bool implied)
        {
            // The node keeps only a flat item list with no dimensions. Jagged arrays still pass
            // because each inner array is a rank-1 element.
            if (array.Rank != 1)
            {
                throw new NotSupportedException("Only one-dimensional arrays can be serialized.");
            }
            Type elementType = array.GetType().GetElementType();
            var node = new SerialNode(SerialNodeKind.Array)
            {
                TypeName = implied ? null : TypeNames.GetName(elementType),
                Id = id,
                Items = new List<SerialNode>(array.Length)
            };
            foreach (object item in array)
            {
                node.Items.Add(Write(item, elementType));
            }
            return node;
        }

        private SerialNode WriteObject(object value, ClassSerializationInfo info, int id, bool implied)
        {
            var node = new SerialNode(SerialNodeKind.Object)
            {
                TypeName = implied ? null : TypeNames.GetName(info.Type),
                Id = id,
                Members = new List<KeyValuePair<string, SerialNode>>()
            };
            // The finally ensures AfterSerialize runs even when writing a member throws.
            var custom = value as ICustomSerializable;
            custom?.BeforeSerialize();
            try
            {
                Type itemType = null;
                bool isDictionary = value is IDictionary;
                bool isCollection = !isDictionary && CollectionHelper.IsCollection(info.Type, out itemType);
                // Members are written for marked types, for non-collections, and for collections
                // IsFrameworkType rejects. An unmarked framework list or dictionary is written by
                // its items alone.
                if (info.IsMarked || !(isDictionary || isCollection) || !ClassSerializationInfo.IsFrameworkType(info.Type))
                {
                    var keys = new HashSet<string>();
                    foreach (SerializedMemberInfo member in info.Members)
                    {
                        // Only ShouldAsk members consult the owner, by name and, when the key
                        // differs, also by key. A false answer skips the member and keeps its key
                        // out of keys.
                        if (member.ShouldAsk && custom != null
                            && (!custom.ShouldSerialize(member.Name) || (member.Key != member.Name && !custom.ShouldSerialize(member.Key))))
                        {
                            continue;
                        }
                        node.Members.Add(new KeyValuePair<string, SerialNode>(member.Key, Write(member.GetValue(value), member.MemberType)));
                        keys.Add(member.Key);
                    }
                    // Fields kept by a removed-field handler come after the regular members.
                    // keys.Add drops any key a current member already wrote, so current values
                    // win.
                    IVersionDeserializer removed = (value as IWithRemovedFields)?.RemovedFieldHandler;
                    if (removed != null)
                    {
                        foreach (KeyValuePair<string, object> kvp in removed.GetWrittenFields())
                        {
                            if (keys.Add(kvp.Key))
                            {
                                node.Members.Add(new KeyValuePair<string, SerialNode>(kvp.Key, Write(kvp.Value)));
                            }
                        }
                    }
                }
                if (isDictionary)
                {
                    Type keyType, valueType;
                    CollectionHelper.GetDictionaryTypes(info.Type, out keyType, out valueType);
                    node.CollectionKind = SerialCollectionKind.Dictionary;
                    node.Items = new List<SerialNode>();
                    // Each entry adds a key item and then a value item, so a dictionary with 3
                    // entries gives 6 Items.
                    foreach (DictionaryEntry entry in (IDictionary)value)
                    {
                        node.Items.Add(Write(entry.Key, keyType));
                        node.Items.Add(Write(entry.Value, valueType));
                    }
                }
                else if (isCollection)
                {
                    node.CollectionKind = SerialCollectionKind.List;
                    node.Items = new List<SerialNode>();
                    foreach (object item in (IEnumerable)value)
                    {
                        node.Items.Add(Write(item, itemType));
                    }
                }
            }
            finally
            {
                custom?.AfterSerialize();
            }
            return node;
        }

        internal static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(Guid)
                || type == typeof(DateTime) || type == typeof(TimeSpan);
        }

        /// <summary>
        /// Convert.ToInt64 throws above long.MaxValue, so ulong enums take an unchecked cast. For
        /// example, 0xFFFFFFFFFFFFFFFF is stored as -1.
        /// </summary>
        private static long EnumToLong(object value)
        {
            switch (Type.GetTypeCode(Enum.GetUnderlyingType(value.GetType())))
            {
                case TypeCode.UInt64:
                    return unchecked((long)Convert.ToUInt64(value));
                default:
                    return Convert.ToInt64(value);
            }
        }

        /// <summary>
        /// Identity hashing keeps equal but distinct objects apart, even when a type overrides
        /// Equals.
        /// </summary>
        private class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
