using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QUADATO.Harness.Common.Persistence.Serialization.Parsers;

namespace QUADATO.Harness.Common.Persistence.Reflection
{
    /// <summary>
    /// Registry of the persistent types: class tag to type and type to <see cref="ClassSerializationInfo"/>.
    /// Types marked with <see cref="SerializedClassAttribute"/> are found in the loaded assemblies; other
    /// tags and parsers are added with <see cref="RegisterType"/> and <see cref="RegisterSimpleType"/>.
    /// </summary>
    public class ClassSerializationInfoCollection
    {
        private static readonly ClassSerializationInfoCollection _instance = new ClassSerializationInfoCollection();

        private readonly object _lock = new object();
        private readonly Dictionary<string, ClassSerializationInfo> _byTag = new Dictionary<string, ClassSerializationInfo>();
        private readonly Dictionary<Type, ClassSerializationInfo> _byType = new Dictionary<Type, ClassSerializationInfo>();
        private readonly HashSet<Assembly> _scanned = new HashSet<Assembly>();
        private bool _allScanned;

        private ClassSerializationInfoCollection()
        {
            AppDomain.CurrentDomain.AssemblyLoad += (s, e) => ScanAssembly(e.LoadedAssembly);
        }

        /// <summary>The registry of the application.</summary>
        public static ClassSerializationInfoCollection Instance
        {
            get
            {
                _instance.ScanLoadedAssemblies();
                return _instance;
            }
        }

        /// <summary>
        /// Registers a type whose instances are written by the given parser, under the type's class tag
        /// (or its full name when it has none).
        /// </summary>
        public void RegisterType(Type type, IObjectParser parser)
        {
            lock (_lock)
            {
                ClassSerializationInfo info = GetOrCreate(type);
                info.Parser = parser;
                info.SerializeType = parser != null ? SerializeType.Parser : SerializeType.UserClass;
                if (!_byTag.ContainsKey(info.ClassTag ?? type.FullName))
                {
                    _byTag[info.ClassTag ?? type.FullName] = info;
                }
            }
        }

        /// <summary>
        /// Registers an extra class tag (for example the class name older versions wrote) that is read as the given type.
        /// </summary>
        public void RegisterSimpleType(Type type, string classTag, SerializeType serializeType)
        {
            lock (_lock)
            {
                ClassSerializationInfo info = GetOrCreate(type);
                info.SerializeType = serializeType;
                _byTag[classTag] = info;
            }
        }

        /// <summary>The info of the type registered under the tag, or null.</summary>
        public ClassSerializationInfo GetByClassTag(string classTag)
        {
            if (classTag == null)
            {
                return null;
            }
            ScanLoadedAssemblies();
            lock (_lock)
            {
                ClassSerializationInfo info;
                return _byTag.TryGetValue(classTag, out info) ? info : null;
            }
        }

        /// <summary>The info of the type (created for unmarked types on first use).</summary>
        public ClassSerializationInfo GetByType(Type type)
        {
            ScanAssembly(type.Assembly);
            lock (_lock)
            {
                return GetOrCreate(type);
            }
        }

        private ClassSerializationInfo GetOrCreate(Type type)
        {
            ClassSerializationInfo info;
            if (!_byType.TryGetValue(type, out info))
            {
                var attr = (SerializedClassAttribute)type.GetCustomAttributes(typeof(SerializedClassAttribute), false).FirstOrDefault();
                info = new ClassSerializationInfo(type, attr?.Id, SerializeType.UserClass, null);
                _byType.Add(type, info);
            }
            return info;
        }

        private void ScanLoadedAssemblies()
        {
            // assemblies loaded later are scanned by the AssemblyLoad handler
            lock (_lock)
            {
                if (_allScanned)
                {
                    return;
                }
                _allScanned = true;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    ScanAssembly(a);
                }
            }
        }

        private void ScanAssembly(Assembly assembly)
        {
            // the assembly counts as scanned only for the thread that scans it, until its tags and parsers are registered
            lock (_lock)
            {
                if (!_scanned.Add(assembly) || assembly.IsDynamic || IsFrameworkAssembly(assembly))
                {
                    return;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                var initializers = new List<Type>();
                foreach (Type t in types)
                {
                    if (t.GetCustomAttributes(typeof(SerializedClassAttribute), false).Length > 0)
                    {
                        ClassSerializationInfo info = GetOrCreate(t);
                        if (info.ClassTag != null && !_byTag.ContainsKey(info.ClassTag))
                        {
                            _byTag.Add(info.ClassTag, info);
                        }
                    }
                    if (!t.IsAbstract && !t.IsInterface && t.GetInterface("QUADATO.Harness.Core.Reflection.IAssemblyInitializer") != null)
                    {
                        initializers.Add(t);
                    }
                }
                foreach (Type t in initializers)
                {
                    MethodInfo register = t.GetMethod("RegisterParsers", new[] { typeof(ClassSerializationInfoCollection) });
                    ConstructorInfo ctor = t.GetConstructor(Type.EmptyTypes);
                    if (register != null && ctor != null)
                    {
                        register.Invoke(ctor.Invoke(null), new object[] { this });
                    }
                }
            }
        }

        private static bool IsFrameworkAssembly(Assembly assembly)
        {
            string name = assembly.GetName().Name;
            return name == "mscorlib" || name == "System" || name.StartsWith("System.") || name.StartsWith("Microsoft.") || name == "netstandard";
        }
    }
}
