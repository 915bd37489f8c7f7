/*
 * Groups meta geometries by the plane they lie on and converts that grouping to and from a binary
 * blob. Callers build the dictionary with Add or AddRange, which create a plane's list on first
 * use and append to it afterwards. The nested parser walks the dictionary and writes a plane
 * count. For each plane it writes the plane and its item count, then for each item an integer type
 * tag followed by the item's own Save output. DecodeObject reads the same sequence back, using
 * each tag to choose which class to construct before calling Load. Text conversion is not
 * supported in either direction.
 */
namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Common.Persistence;
    using Common.Persistence.Serialization.Parsers;
    using MathLib;

    [SerializedClass("brepmetag")]
    public class BREPMetaGeometryData : IMetaGeometryData
    {
        public bool IsSolid { get; set; }

        /// <summary>
        /// Keyed by Plane, so planes that compare equal share one list; the nested parser reads and
        /// writes this field directly.
        /// </summary>
        private Dictionary<Plane, List<IMetaGeometry>> _geometries;
        
        public Dictionary<Plane, List<IMetaGeometry>> Geometries => _geometries;

        /// <summary>
        /// True both when the field is null and when no plane has been added; a plane whose list is
        /// empty still makes this false.
        /// </summary>
        public bool IsEmpty => _geometries == null || _geometries.Count <= 0;

        public BREPMetaGeometryData()
        {
            _geometries = new Dictionary<Plane, List<IMetaGeometry>>();
        }

        /// <summary>
        /// Copies each source sequence into a new list, so later changes to the passed sequences do
        /// not reach this instance; a null argument fails on the Count access.
        /// </summary>
        public BREPMetaGeometryData(IDictionary<Plane, IEnumerable<IMetaGeometry>> geometries)
        {
            _geometries = new Dictionary<Plane, List<IMetaGeometry>>(geometries.Count);
            foreach (var kvp in geometries)
                _geometries.Add(kvp.Key, new List<IMetaGeometry>(kvp.Value));
        }

        public void Add(Plane plane, IMetaGeometry geometry)
        {
            List<IMetaGeometry> list;
            // TryGetValue leaves list null when the plane is absent, which is what triggers
            // creating and registering a new list.
            _geometries.TryGetValue(plane, out list);
            if (list == null)
            {
                list = new List<IMetaGeometry>();
                _geometries.Add(plane, list);
            }
            // Duplicates are appended as further entries, not merged with existing ones.
            list.Add(geometry);
        }

        /// <summary>
        /// Same lookup-or-create step as Add, then appends the whole sequence in its order.
        /// </summary>
        public void AddRange(Plane plane, IEnumerable<IMetaGeometry> metaGeometries1)
        {
            List<IMetaGeometry> list;
            _geometries.TryGetValue(plane, out list);
            if (list == null)
            {
                list = new List<IMetaGeometry>();
                _geometries.Add(plane, list);
            }
            list.AddRange(metaGeometries1);
        }

        /// <summary>
        /// Count (int) [Plane, Count (int), (IMetaGeometry)...], 
        /// </summary>
        public class BREPMetageometryObjectParser : IObjectParser
        {
            /// <summary>
            /// Gets the persistable text representation of the provided object instance.
            /// </summary>
            /// <param name="instance">Object instance to convert.</param>
            /// <returns>Persistable string or <c>null</c>, when the object is not supported, 
            /// or the operation implementation does not support string representation.</returns>
            public string GetParsableText(object instance)
            {
                // no text support
                return null;
            }

            /// <summary>
            /// Parses the provided string text and converts it to an object.
            /// </summary>
            /// <param name="data">Persistable text to convert.</param>
            /// <returns>Instance of object represented by the <paramref name="data"/> or <c>null</c>,
            /// when parsing failed.</returns>
            public object ParseObject(string data)
            {
                // no text parsing support
                return null;
            }

            /// <summary>
            /// Gets the persistable binary representation of the provided object instance.
            /// </summary>
            /// <param name="instance">Object instance to convert.</param>
            /// <returns>Array of bytes or <c>null</c>, when the object is not supported, 
            /// or the operation implementation is not interested in provided <paramref name="instance"/>.</returns>
            public byte[] GetBinaryData(object instance)
            {
                // Anything that is not a BREPMetaGeometryData, or that holds no planes, yields
                // null rather than a zero-count blob, so DecodeObject never sees an encoded empty
                // instance.
                var binaryMetaForDataInstace = instance as BREPMetaGeometryData;
                if (binaryMetaForDataInstace == null || binaryMetaForDataInstace.Geometries == null ||binaryMetaForDataInstace._geometries.Count == 0)
                    return null;

                using (var ms = new MemoryStream())
                {
                    var writer = new BinaryWriter(ms);
                    // DecodeObject must read in exactly this order. Example: one plane holding one
                    // circle gives int 1, the plane bytes, int 1, the int tag of Circle, then the
                    // MetaCircle.Save output.
                    writer.Write(binaryMetaForDataInstace._geometries.Count);
                    foreach (var kvp in binaryMetaForDataInstace.Geometries)
                    {
                        kvp.Key.ToBinary(writer);
                        writer.Write(kvp.Value.Count);
                        foreach (var metaGeometry in kvp.Value)
                        {
                            // The tag goes first so the reader knows which type to construct
                            // before handing it the stream.
                            writer.Write((int)metaGeometry.MetaType);
                            metaGeometry.Save(writer);
                        }
                    }
                    return ms.ToArray();
                }
            }

            public object DecodeObject(byte[] data)
            {
                if (data == null || data.Length == 0)
                    return null;
                using (var ms = new MemoryStream(data))
                {
                    var reader = new BinaryReader(ms);
                    var keys = reader.ReadInt32();

                    // The object initializer sets the private field directly, which a nested type
                    // may do. It replaces the empty dictionary made by the default constructor
                    // with one presized to the plane count.
                    var blank = new BREPMetaGeometryData
                    {
                        _geometries = new Dictionary<Plane, List<IMetaGeometry>>(keys)
                    };

                    for (var k = 0; k < keys; k++)
                    {
                        var key = Plane.FromBinary(reader);
                        var valuesCount = reader.ReadInt32();
                        var value = new List<IMetaGeometry>(valuesCount);
                        for (var i = 0; i < valuesCount; i++)
                        {
                            IMetaGeometry metaGeometryInstance;
                            // Only these four tags decode; any other value, such as
                            // MetaGeometryType.Point, throws ArgumentOutOfRangeException and
                            // aborts the whole decode.
                            switch ((MetaGeometryType)reader.ReadInt32())
                            {
                                case MetaGeometryType.Line:
                                    metaGeometryInstance = new MetaLine();
                                    break;
                                case MetaGeometryType.Arc:
                                    metaGeometryInstance = new MetaArc();
                                    break;
                                case MetaGeometryType.Circle:
                                    metaGeometryInstance = new MetaCircle();
                                    break;
                                case MetaGeometryType.CoordinateSystem:
                                    metaGeometryInstance = new MetaCoordSystem();
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                            // Load continues from the reader's current position, so each type's
                            // reads must mirror its own Save for the following items to line up.
                            metaGeometryInstance.Load(reader);
                            value.Add(metaGeometryInstance);
                        }
                        // Add throws if the blob contains the same plane twice.
                        blank._geometries.Add(key, value);
                    }
                    return blank;
                }
            }
        }
    }
}
