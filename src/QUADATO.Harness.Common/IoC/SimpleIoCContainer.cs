using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QUADATO.Harness.Common.IoC
{
    /// <summary>
    /// A small service locator: holds registrations (interface, optional name, factory, life)
    /// and hands out instances. Classes marked with <see cref="IoCRegisterAttribute"/> in the
    /// loaded assemblies are registered when their interface is first asked for.
    /// </summary>
    public static class SimpleIoCContainer
    {
        private class Registration
        {
            public string Name;
            public LifeDefinition Life;
            public Func<object> Factory;
            public object Instance;

            public object Resolve()
            {
                if (Life == LifeDefinition.PerResolve)
                {
                    return Factory();
                }
                if (Instance == null)
                {
                    Instance = Factory();
                }
                return Instance;
            }
        }

        private static readonly object _lock = new object();
        private static readonly Dictionary<Type, List<Registration>> _registrations = new Dictionary<Type, List<Registration>>();
        private static readonly HashSet<Type> _attributeRegistered = new HashSet<Type>();
        private static readonly HashSet<Assembly> _scannedAssemblies = new HashSet<Assembly>();

        /// <summary>
        /// Registers a factory of <typeparamref name="T"/> under <paramref name="name"/>
        /// (null or empty for the default registration). A registration with the same name is replaced.
        /// </summary>
        public static void Register<T>(LifeDefinition life, Func<T> factory, string name = null) where T : class
        {
            Register(typeof(T), life, () => factory(), name);
        }

        /// <summary>
        /// Registers a factory of <paramref name="iface"/> under <paramref name="name"/>.
        /// </summary>
        private static void Register(Type iface, LifeDefinition life, Func<object> factory, string name = null)
        {
            lock (_lock)
            {
                List<Registration> list;
                if (!_registrations.TryGetValue(iface, out list))
                {
                    list = new List<Registration>();
                    _registrations[iface] = list;
                }
                string key = name ?? string.Empty;
                list.RemoveAll(r => r.Name == key);
                list.Add(new Registration { Name = key, Life = life, Factory = factory });
            }
        }

        /// <summary>
        /// Returns an instance of <typeparamref name="T"/> from the registration named
        /// <paramref name="name"/> (the default, else the first one, when no name is given);
        /// null when there is none.
        /// </summary>
        public static T GetInstance<T>(string name = null) where T : class
        {
            Registration reg;
            lock (_lock)
            {
                List<Registration> list = GetRegistrations(typeof(T));
                if (string.IsNullOrEmpty(name))
                {
                    reg = list.FirstOrDefault(r => r.Name.Length == 0) ?? list.FirstOrDefault();
                }
                else
                {
                    reg = list.FirstOrDefault(r => r.Name == name);
                }
            }
            return reg == null ? null : (T)reg.Resolve();
        }

        /// <summary>
        /// Returns an instance from every registration of <typeparamref name="T"/>.
        /// </summary>
        public static IEnumerable<T> GetInstances<T>() where T : class
        {
            List<Registration> list;
            lock (_lock)
            {
                list = GetRegistrations(typeof(T)).ToList();
            }
            return list.Select(r => (T)r.Resolve()).ToList();
        }

        /// <summary>
        /// Tells whether something is registered for <paramref name="iface"/>.
        /// </summary>
        public static bool HasInstance(Type iface)
        {
            lock (_lock)
            {
                return GetRegistrations(iface).Count > 0;
            }
        }

        /// <summary>
        /// The registrations of <paramref name="iface"/>, after adding the attribute-marked
        /// classes of assemblies loaded since the last look.
        /// </summary>
        private static List<Registration> GetRegistrations(Type iface)
        {
            ScanAssemblies();
            List<Registration> list;
            return _registrations.TryGetValue(iface, out list) ? list : new List<Registration>();
        }

        /// <summary>
        /// Registers the classes marked with <see cref="IoCRegisterAttribute"/> in the assemblies
        /// not looked at yet, each under the full name of its class.
        /// </summary>
        private static void ScanAssemblies()
        {
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!_scannedAssemblies.Add(asm) || asm.IsDynamic)
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types)
                {
                    if (!type.IsClass || type.IsAbstract || !_attributeRegistered.Add(type))
                    {
                        continue;
                    }
                    foreach (IoCRegisterAttribute attr in type.GetCustomAttributes(typeof(IoCRegisterAttribute), false))
                    {
                        List<Registration> list;
                        if (!_registrations.TryGetValue(attr.Interface, out list))
                        {
                            list = new List<Registration>();
                            _registrations[attr.Interface] = list;
                        }
                        Type implementation = type;
                        list.Add(new Registration { Name = type.FullName, Life = attr.Life, Factory = () => Activator.CreateInstance(implementation, true) });
                    }
                }
            }
        }
    }
}
