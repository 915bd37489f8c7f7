using System;
using System.Collections.Generic;
using QUADATO.Harness.Core.Interfaces;

namespace QUADATO.Harness.Core.UIFactory
{
    /// <summary>
    /// Creates the user interface controls that the application registers for each kind of <see cref="UIObject"/>.
    /// </summary>
    public class UserControlFactory : IDisposable
    {
        private readonly Dictionary<UIObject, Type> _types = new Dictionary<UIObject, Type>();

        /// <summary>
        /// Registers the control type created for the kind of object.
        /// </summary>
        public void Register(UIObject requestedType, Type controlType)
        {
            _types[requestedType] = controlType;
        }

        /// <summary>
        /// Creates the control registered for the kind of object with the given constructor arguments;
        /// null when none is registered or it is not a <typeparamref name="T"/>.
        /// </summary>
        public T CreateUIControl<T>(UIObject requestedType, params object[] ctorParams) where T : class, IFlexDynamicControl
        {
            if (!_types.TryGetValue(requestedType, out Type type))
            {
                return null;
            }
            return Activator.CreateInstance(type, ctorParams) as T;
        }

        /// <summary>
        /// Drops the registrations: the factory creates no more controls.
        /// </summary>
        public void Dispose()
        {
            _types.Clear();
        }
    }
}
