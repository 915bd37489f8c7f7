using System;

namespace QUADATO.Harness.Common.IoC
{
    /// <summary>
    /// Registers the marked class in <see cref="SimpleIoCContainer"/> as an implementation of
    /// <see cref="Interface"/>; the container finds it in the loaded assemblies.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class IoCRegisterAttribute : Attribute
    {
        /// <summary>
        /// Registers the class for <paramref name="iface"/> with the given life.
        /// </summary>
        public IoCRegisterAttribute(Type iface, LifeDefinition life)
        {
            Interface = iface;
            Life = life;
        }

        /// <summary>
        /// The interface the class implements.
        /// </summary>
        public Type Interface { get; private set; }

        /// <summary>
        /// How long the instances live.
        /// </summary>
        public LifeDefinition Life { get; private set; }
    }
}
