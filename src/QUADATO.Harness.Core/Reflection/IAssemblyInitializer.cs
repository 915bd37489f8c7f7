using QUADATO.Harness.Common.Persistence.Reflection;

namespace QUADATO.Harness.Core.Reflection
{
    /// <summary>
    /// Start-up hook of an assembly: registers its persistence parsers and its IoC services.
    /// </summary>
    public interface IAssemblyInitializer
    {
        /// <summary>Registers the assembly's special persistent types.</summary>
        void RegisterParsers(ClassSerializationInfoCollection serialization);

        /// <summary>Registers the assembly's services in the IoC container.</summary>
        void RegisterIoC();
    }
}
