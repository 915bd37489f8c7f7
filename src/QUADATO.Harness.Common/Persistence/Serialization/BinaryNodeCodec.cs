/*
 * Turns a tree of SerialNode objects into bytes and back. Write emits the four-byte magic and then
 * the root node depth-first; Read checks the magic and rebuilds the tree by reading each node's
 * parts in exactly the order WriteNode wrote them, so a change to one side of a node kind must be
 * made on the other too. Strings use BinaryWriter's length-prefixed UTF-8 form, and names that may
 * be null get a leading bool. Value nodes start with a TypeCode byte, plus codes 100 and 101 for
 * Guid and TimeSpan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace QUADATO.Harness.Common.Persistence.Serialization
{
    /// <summary>
    /// Binary encoding of <see cref="SerialNode"/>s: the magic "QSB1", then one node, each as a kind byte
    /// and its content (length-prefixed strings and bytes, little-endian numbers).
    /// </summary>
    internal static class BinaryNodeCodec
    {
        public static readonly byte[] Magic = Encoding.ASCII.GetBytes("QSB1");

        public static void Write(Stream stream, SerialNode root)
        {
            // Passing true for leaveOpen keeps the caller's stream open after the writer is
            // disposed; the reader uses the same UTF-8 encoding so strings round-trip.
            using (var w = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                w.Write(Magic);
                WriteNode(w, root);
            }
        }

        public static SerialNode Read(Stream stream)
        {
            using (var r = new BinaryReader(stream, Encoding.UTF8, true))
            {
                // ReadBytes returns fewer bytes at the end of the stream, so the length test in
                // the loop rejects short input: a stream holding only "QS" gives two bytes and
                // fails at the first index.
                byte[] magic = r.ReadBytes(Magic.Length);
                for (int i = 0; i < Magic.Length; i++)
                {
                    if (magic.Length != Magic.Length || magic[i] != Magic[i])
                    {
                        throw new SerializationException("The stream is not in the binary serialization format.");
                    }
                }
                // Only one root node is read; any bytes after it stay unread in the stream.
                return ReadNode(r);
            }
        }

        private static void WriteNode(BinaryWriter w, SerialNode node)
        {
            // The kind byte always comes first, because ReadNode chooses how to parse the rest
            // from it.
            w.Write((byte)node.Kind);
            switch (node.Kind)
            {
                case SerialNodeKind.Null:
                    break;
                case SerialNodeKind.Value:
                    WriteValue(w, node.Value);
                    break;
                case SerialNodeKind.Enum:
                    WriteName(w, node.TypeName);
                    // The unboxing cast needs node.Value to hold a boxed long exactly; any other
                    // boxed integer type throws here.
                    w.Write((long)node.Value);
                    break;
                case SerialNodeKind.Bytes:
                case SerialNodeKind.Image:
                    // A four-byte length comes before the raw bytes, which is the count ReadNode
                    // passes to ReadBytes.
                    w.Write(((byte[])node.Value).Length);
                    w.Write((byte[])node.Value);
                    break;
                case SerialNodeKind.Type:
                    // Written without a null flag, so the type name must not be null: BinaryWriter
                    // refuses a null string.
                    w.Write((string)node.Value);
                    break;
                case SerialNodeKind.Ref:
                    // A reference carries only the id of an object or array node written elsewhere
                    // in the tree.
                    w.Write(node.Id);
                    break;
                case SerialNodeKind.Array:
                    WriteName(w, node.TypeName);
                    w.Write(node.Id);
                    WriteItems(w, node.Items);
                    break;
                case SerialNodeKind.Parsed:
                    // TypeName is written directly rather than through WriteName, so it must be
                    // non-null; the bool after it tells the reader whether a string or a
                    // length-prefixed byte array follows.
                    w.Write(node.TypeName);
                    if (node.Value is string)
                    {
                        w.Write(true);
                        w.Write((string)node.Value);
                    }
                    else
                    {
                        w.Write(false);
                        w.Write(((byte[])node.Value).Length);
                        w.Write((byte[])node.Value);
                    }
                    break;
                case SerialNodeKind.Object:
                    WriteName(w, node.TypeName);
                    w.Write(node.Id);
                    // The member count precedes the key and node pairs so the reader knows how
                    // many to read and can size its list.
                    w.Write(node.Members.Count);
                    foreach (KeyValuePair<string, SerialNode> kvp in node.Members)
                    {
                        w.Write(kvp.Key);
                        WriteNode(w, kvp.Value);
                    }
                    // The collection kind byte is always written, but items follow only when it is
                    // not None; ReadNode tests the same condition.
                    w.Write((byte)node.CollectionKind);
                    if (node.CollectionKind != SerialCollectionKind.None)
                    {
                        WriteItems(w, node.Items);
                    }
                    break;
            }
        }

        private static void WriteName(BinaryWriter w, string name)
        {
            // The flag keeps null apart from the empty string: null becomes a single false byte,
            // while "" becomes a true byte followed by a zero length prefix.
            w.Write(name != null);
            if (name != null)
            {
                w.Write(name);
            }
        }

        private static string ReadName(BinaryReader r)
        {
            return r.ReadBoolean() ? r.ReadString() : null;
        }

        private static void WriteItems(BinaryWriter w, List<SerialNode> items)
        {
            w.Write(items.Count);
            foreach (SerialNode item in items)
            {
                WriteNode(w, item);
            }
        }

        private static List<SerialNode> ReadItems(BinaryReader r)
        {
            int count = r.ReadInt32();
            // The count read from the stream sizes the list once before its nodes are read.
            var items = new List<SerialNode>(count);
            for (int i = 0; i < count; i++)
            {
                items.Add(ReadNode(r));
            }
            return items;
        }

        private static SerialNode ReadNode(BinaryReader r)
        {
            var kind = (SerialNodeKind)r.ReadByte();
            // The node is built before the switch, but the Null case returns the shared
            // SerialNode.Null instead.
            var node = new SerialNode(kind);
            switch (kind)
            {
                case SerialNodeKind.Null:
                    return SerialNode.Null;
                case SerialNodeKind.Value:
                    node.Value = ReadValue(r);
                    break;
                case SerialNodeKind.Enum:
                    node.TypeName = ReadName(r);
                    node.Value = r.ReadInt64();
                    break;
                case SerialNodeKind.Bytes:
                case SerialNodeKind.Image:
                    node.Value = r.ReadBytes(r.ReadInt32());
                    break;
                case SerialNodeKind.Type:
                    node.Value = r.ReadString();
                    break;
                case SerialNodeKind.Ref:
                    node.Id = r.ReadInt32();
                    break;
                case SerialNodeKind.Array:
                    node.TypeName = ReadName(r);
                    node.Id = r.ReadInt32();
                    node.Items = ReadItems(r);
                    break;
                case SerialNodeKind.Parsed:
                    node.TypeName = r.ReadString();
                    // The cast to object gives both branches of the conditional a common type.
                    node.Value = r.ReadBoolean() ? (object)r.ReadString() : r.ReadBytes(r.ReadInt32());
                    break;
                case SerialNodeKind.Object:
                    node.TypeName = ReadName(r);
                    node.Id = r.ReadInt32();
                    int count = r.ReadInt32();
                    node.Members = new List<KeyValuePair<string, SerialNode>>(count);
                    for (int i = 0; i < count; i++)
                    {
                        string key = r.ReadString();
                        node.Members.Add(new KeyValuePair<string, SerialNode>(key, ReadNode(r)));
                    }
                    node.CollectionKind = (SerialCollectionKind)r.ReadByte();
                    if (node.CollectionKind != SerialCollectionKind.None)
                    {
                        node.Items = ReadItems(r);
                    }
                    break;
                default:
                    // Any kind byte not listed above ends reading with a SerializationException.
                    throw new SerializationException("Corrupt stream: unknown node kind " + kind);
            }
            return node;
        }

        private static void WriteValue(BinaryWriter w, object value)
        {
            // Guid and TimeSpan are tested first because Type.GetTypeCode reports Object for both;
            // codes 100 and 101 lie outside the TypeCode values. For example, a Guid is written as
            // byte 100 followed by its 16 bytes.
            TypeCode code = value is Guid ? (TypeCode)100 : value is TimeSpan ? (TypeCode)101 : Type.GetTypeCode(value.GetType());
            w.Write((byte)code);
            switch (code)
            {
                case TypeCode.Boolean: w.Write((bool)value); break;
                // A char is written as its two-byte UTF-16 unit rather than through the writer's
                // encoding, so ReadUInt16 always reads back a fixed two bytes.
                case TypeCode.Char: w.Write((ushort)(char)value); break;
                case TypeCode.SByte: w.Write((sbyte)value); break;
                case TypeCode.Byte: w.Write((byte)value); break;
                case TypeCode.Int16: w.Write((short)value); break;
                case TypeCode.UInt16: w.Write((ushort)value); break;
                case TypeCode.Int32: w.Write((int)value); break;
                case TypeCode.UInt32: w.Write((uint)value); break;
                case TypeCode.Int64: w.Write((long)value); break;
                case TypeCode.UInt64: w.Write((ulong)value); break;
                case TypeCode.Single: w.Write((float)value); break;
                case TypeCode.Double: w.Write((double)value); break;
                case TypeCode.Decimal: w.Write((decimal)value); break;
                // ToBinary packs the ticks and the DateTime kind into one Int64, which
                // DateTime.FromBinary turns back into a DateTime.
                case TypeCode.DateTime: w.Write(((DateTime)value).ToBinary()); break;
                case TypeCode.String: w.Write((string)value); break;
                case (TypeCode)100: w.Write(((Guid)value).ToByteArray()); break;
                case (TypeCode)101: w.Write(((TimeSpan)value).Ticks); break;
                default:
                    if (value is IntPtr || value is UIntPtr)
                    {
                        throw new SerializationException("Pointers cannot be serialized.");
                    }
                    throw new SerializationException("Unsupported value type " + value.GetType());
            }
        }

        private static object ReadValue(BinaryReader r)
        {
            var code = (TypeCode)r.ReadByte();
            switch (code)
            {
                case TypeCode.Boolean: return r.ReadBoolean();
                case TypeCode.Char: return (char)r.ReadUInt16();
                case TypeCode.SByte: return r.ReadSByte();
                case TypeCode.Byte: return r.ReadByte();
                case TypeCode.Int16: return r.ReadInt16();
                case TypeCode.UInt16: return r.ReadUInt16();
                case TypeCode.Int32: return r.ReadInt32();
                case TypeCode.UInt32: return r.ReadUInt32();
                case TypeCode.Int64: return r.ReadInt64();
                case TypeCode.UInt64: return r.ReadUInt64();
                case TypeCode.Single: return r.ReadSingle();
                case TypeCode.Double: return r.ReadDouble();
                case TypeCode.Decimal: return r.ReadDecimal();
                case TypeCode.DateTime: return DateTime.FromBinary(r.ReadInt64());
                case TypeCode.String: return r.ReadString();
                // Guid.ToByteArray always gives 16 bytes, so exactly 16 are read back.
                case (TypeCode)100: return new Guid(r.ReadBytes(16));
                case (TypeCode)101: return new TimeSpan(r.ReadInt64());
                default:
                    throw new SerializationException("Corrupt stream: unknown value code " + code);
            }
        }
    }
}
