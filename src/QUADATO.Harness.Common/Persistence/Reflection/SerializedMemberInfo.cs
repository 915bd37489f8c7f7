using System;
using System.Reflection;

namespace QUADATO.Harness.Common.Persistence.Reflection
{
    /// <summary>
    /// A persistent field or property of a class: its stream key and access to its value.
    /// </summary>
    public class SerializedMemberInfo
    {
        private readonly FieldInfo _field;
        private readonly PropertyInfo _property;

        /// <summary>Creates the info of a field or property under the given key.</summary>
        public SerializedMemberInfo(MemberInfo member, string key, SerializedAttribute attribute)
        {
            _field = member as FieldInfo;
            _property = member as PropertyInfo;
            Member = member;
            Key = key;
            Attribute = attribute;
        }

        /// <summary>The stream key.</summary>
        public string Key { get; }

        /// <summary>The field or property.</summary>
        public MemberInfo Member { get; }

        /// <summary>The marking attribute (null for plain fields of unmarked types).</summary>
        public SerializedAttribute Attribute { get; }

        /// <summary>The field or property name.</summary>
        public string Name => Member.Name;

        /// <summary>The declared type of the member.</summary>
        public Type MemberType => _field != null ? _field.FieldType : _property.PropertyType;

        /// <summary>True when the owner is asked through <c>ICustomSerializable.ShouldSerialize</c>.</summary>
        public bool ShouldAsk => Attribute != null && Attribute.ShouldAskForSer;

        /// <summary>True when the key must be present when the owner is read.</summary>
        public bool IsRequired => Attribute != null && Attribute.IsRequired;

        /// <summary>True when a read value can be stored.</summary>
        public bool CanWrite => _field != null || _property.GetSetMethod(true) != null;

        /// <summary>Gets the member value of the owner.</summary>
        public object GetValue(object owner)
        {
            return _field != null ? _field.GetValue(owner) : _property.GetValue(owner, null);
        }

        /// <summary>Sets the member value of the owner.</summary>
        public void SetValue(object owner, object value)
        {
            if (_field != null)
            {
                _field.SetValue(owner, value);
            }
            else
            {
                _property.GetSetMethod(true)?.Invoke(owner, new[] { value });
            }
        }
    }
}
