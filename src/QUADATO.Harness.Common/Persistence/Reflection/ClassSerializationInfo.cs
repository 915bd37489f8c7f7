using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using QUADATO.Harness.Common.Persistence.Serialization.Parsers;

namespace QUADATO.Harness.Common.Persistence.Reflection
{
    /// <summary>
    /// How one type is persisted: its class tag, its persistent members (by key) or its parser.
    /// </summary>
    public class ClassSerializationInfo
    {
        private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private List<SerializedMemberInfo> _members;
        private Dictionary<string, SerializedMemberInfo> _byKey;

        /// <summary>Creates the info of a type written under the given tag.</summary>
        public ClassSerializationInfo(Type type, string classTag, SerializeType serializeType, IObjectParser parser)
        {
            Type = type;
            ClassTag = classTag;
            SerializeType = serializeType;
            Parser = parser;
            IsMarked = classTag != null;
        }

        /// <summary>The described type.</summary>
        public Type Type { get; }

        /// <summary>The tag written for the type (the <c>SerializedClass</c> id), or null for unmarked types.</summary>
        public string ClassTag { get; }

        /// <summary>True when the type is written by key (it carries a class tag).</summary>
        public bool IsMarked { get; }

        /// <summary>How instances are written.</summary>
        public SerializeType SerializeType { get; internal set; }

        /// <summary>The parser of <see cref="Common.Persistence.Reflection.SerializeType.Parser"/> types.</summary>
        public IObjectParser Parser { get; internal set; }

        /// <summary>
        /// The persistent members: for tagged types the members marked with <c>SerializedAttribute</c>
        /// (also those of base classes, the most derived first); for other types every instance field
        /// that is not <c>[NonSerialized]</c> and holds no delegate.
        /// </summary>
        public IList<SerializedMemberInfo> Members
        {
            get
            {
                if (_members == null)
                {
                    CollectMembers();
                }
                return _members;
            }
        }

        /// <summary>The member stored under the key, or null.</summary>
        public SerializedMemberInfo GetMember(string key)
        {
            if (_byKey == null)
            {
                CollectMembers();
            }
            SerializedMemberInfo member;
            return key != null && _byKey.TryGetValue(key, out member) ? member : null;
        }

        /// <summary>
        /// Creates an instance: through the parameterless constructor (also a non-public one) when there is one,
        /// else without running a constructor.
        /// </summary>
        public object CreateInstance()
        {
            if (Type.IsValueType)
            {
                return Activator.CreateInstance(Type);
            }
            ConstructorInfo ctor = Type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                return ctor.Invoke(null);
            }
            return FormatterServices.GetUninitializedObject(Type);
        }

        private void CollectMembers()
        {
            var members = new List<SerializedMemberInfo>();
            var byKey = new Dictionary<string, SerializedMemberInfo>();
            bool marked = IsMarked || Type.GetCustomAttributes(typeof(SerializedClassAttribute), true).Length > 0;
            for (Type t = Type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                if (t != Type && IsFrameworkType(t))
                {
                    break;
                }
                foreach (MemberInfo m in t.GetFields(MemberFlags).Cast<MemberInfo>().Concat(t.GetProperties(MemberFlags)))
                {
                    string key;
                    SerializedAttribute attr = (SerializedAttribute)m.GetCustomAttributes(typeof(SerializedAttribute), false).FirstOrDefault();
                    if (attr != null)
                    {
                        key = attr.Id ?? m.Name;
                    }
                    else if (!marked && m is FieldInfo && IsPlainField((FieldInfo)m))
                    {
                        key = m.Name;
                    }
                    else
                    {
                        continue;
                    }
                    if (m is PropertyInfo && ((PropertyInfo)m).GetIndexParameters().Length > 0)
                    {
                        continue;
                    }
                    if (byKey.ContainsKey(key))
                    {
                        continue;
                    }
                    var info = new SerializedMemberInfo(m, key, attr);
                    byKey.Add(key, info);
                    members.Add(info);
                }
            }
            _byKey = byKey;
            _members = members;
        }

        private static bool IsPlainField(FieldInfo f)
        {
            return !f.IsNotSerialized
                && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                && !f.FieldType.IsPointer
                && f.FieldType != typeof(IntPtr)
                && f.FieldType != typeof(UIntPtr);
        }

        /// <summary>True for types of the .NET framework (mscorlib, System, System.Core).</summary>
        internal static bool IsFrameworkType(Type t)
        {
            // classes such as List<T> or Dictionary<K,V> keep their internals: their content is written as items
            return t.Assembly == typeof(object).Assembly || t.Assembly == typeof(HashSet<>).Assembly || t.Assembly == typeof(Uri).Assembly;
        }
    }
}
