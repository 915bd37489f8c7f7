using System;
using System.IO;
using System.Runtime.Serialization;

namespace QUADATO.Harness.Common.Persistence.Serialization
{
    /// <summary>
    /// Writes object graphs to streams and reads them back. Tagged classes (<see cref="SerializedClassAttribute"/>)
    /// are written member by member under their keys (<see cref="SerializedAttribute"/>), other types field by field,
    /// lists and dictionaries item by item. Reading recognises the encoding by itself, so a stream written in any
    /// <see cref="SerializeFormat"/> can be read whatever format is asked.
    /// </summary>
    public static class Serializer
    {
        /// <summary>Writes the object graph to the stream (the stream stays open).</summary>
        public static void Serialize(Stream stream, object obj, SerializeFormat format)
        {
            SerialNode root = new GraphWriter().Write(obj);
            if (format == SerializeFormat.Json)
            {
                JsonNodeCodec.Write(stream, root);
            }
            else
            {
                BinaryNodeCodec.Write(stream, root);
            }
        }

        /// <summary>Writes the object graph to a byte array.</summary>
        public static byte[] Serialize(object obj, SerializeFormat format)
        {
            using (var ms = new MemoryStream())
            {
                Serialize(ms, obj, format);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Reads an object of type <typeparamref name="T"/> from the stream; unknown keys and types are skipped.
        /// The stream is closed unless <paramref name="leaveOpen"/>.
        /// </summary>
        public static T Deserialize<T>(Stream stream, SerializeFormat format, bool leaveOpen)
        {
            return (T)Deserialize(null, stream, format, typeof(T), false, leaveOpen);
        }

        /// <summary>Reads an object of type <typeparamref name="T"/> from the bytes.</summary>
        public static T Deserialize<T>(byte[] data, SerializeFormat format)
        {
            using (var ms = new MemoryStream(data))
            {
                return Deserialize<T>(ms, format, true);
            }
        }

        /// <summary>
        /// Reads an object from the stream.
        /// </summary>
        /// <param name="target">Existing instance that receives the members of the root object, or null to create it.</param>
        /// <param name="stream">The stream.</param>
        /// <param name="format">The expected encoding (the encoding is recognised from the data).</param>
        /// <param name="type">The expected type of the result, or null.</param>
        /// <param name="strict">Throw on unknown keys, unknown types and missing required keys.</param>
        /// <param name="leaveOpen">Keep the stream open.</param>
        public static object Deserialize(object target, Stream stream, SerializeFormat format, Type type, bool strict, bool leaveOpen)
        {
            try
            {
                Stream source = stream;
                if (!stream.CanSeek)
                {
                    source = new MemoryStream();
                    stream.CopyTo(source);
                    source.Position = 0;
                }
                if (source.Length - source.Position == 0)
                {
                    return null;
                }
                SerialNode root = IsBinary(source) ? BinaryNodeCodec.Read(source) : JsonNodeCodec.Read(source);
                object result = new GraphReader(strict).ReadRoot(root, target);
                if (type != null && result != null && !type.IsInstanceOfType(result))
                {
                    object converted;
                    if (!ValueConverter.TryConvert(result, type, out converted))
                    {
                        throw new SerializationException("Stream holds " + result.GetType().FullName + ", not " + type.FullName);
                    }
                    result = converted;
                }
                return result;
            }
            finally
            {
                if (!leaveOpen)
                {
                    stream.Dispose();
                }
            }
        }

        /// <summary>Reads an object from the bytes.</summary>
        public static object Deserialize(byte[] data, SerializeFormat format)
        {
            using (var ms = new MemoryStream(data))
            {
                return Deserialize(null, ms, format, null, false, true);
            }
        }

        private static bool IsBinary(Stream stream)
        {
            byte[] magic = BinaryNodeCodec.Magic;
            {
                long pos = stream.Position;
                var head = new byte[magic.Length];
                int n = 0;
                int read;
                while (n < head.Length && (read = stream.Read(head, n, head.Length - n)) > 0)
                {
                    n += read;
                }
                stream.Position = pos;
                if (n < magic.Length)
                {
                    return false;
                }
                for (int i = 0; i < magic.Length; i++)
                {
                    if (head[i] != magic[i])
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
