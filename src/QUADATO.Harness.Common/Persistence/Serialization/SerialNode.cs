using System.Collections.Generic;

namespace QUADATO.Harness.Common.Persistence.Serialization
{
    /// <summary>Kind of a <see cref="SerialNode"/>.</summary>
    internal enum SerialNodeKind : byte
    {
        Null = 0,
        Value = 1,
        Enum = 2,
        Bytes = 3,
        Image = 4,
        Type = 5,
        Ref = 6,
        Array = 7,
        Parsed = 8,
        Object = 9
    }

    /// <summary>Collection content of an object node.</summary>
    internal enum SerialCollectionKind : byte
    {
        None = 0,
        List = 1,
        Dictionary = 2
    }

    /// <summary>
    /// One value of a serialized object graph, independent of the encoding (binary or JSON).
    /// </summary>
    internal class SerialNode
    {
        public static readonly SerialNode Null = new SerialNode(SerialNodeKind.Null);

        public SerialNode(SerialNodeKind kind)
        {
            Kind = kind;
        }

        public SerialNodeKind Kind;

        /// <summary>Primitive value, enum value (long), bytes, type name, or parser text.</summary>
        public object Value;

        /// <summary>
        /// Class tag or type name (objects, parsed values, enums), element type name (arrays);
        /// null when the type is the declared type of the member, item or element that holds the value.
        /// </summary>
        public string TypeName;

        /// <summary>True for values whose type is the declared type of their holder (JSON writes them as bare numbers).</summary>
        public bool TypeImplied;

        /// <summary>Reference id of objects and arrays; target id of references.</summary>
        public int Id;

        /// <summary>Members of an object by key, in write order.</summary>
        public List<KeyValuePair<string, SerialNode>> Members;

        /// <summary>Array elements, list items, or dictionary keys and values one after the other.</summary>
        public List<SerialNode> Items;

        /// <summary>What the items of an object are.</summary>
        public SerialCollectionKind CollectionKind;
    }
}
