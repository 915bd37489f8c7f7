/*
 * Registers this graphics assembly's persistence mappings and its metageometry data types with the
 * shared serialization and registration services.
 */
using QUADATO.Harness.Core.Reflection;
using QUADATO.Harness.Common.Persistence.Reflection;
using QUADATO.Harness.Graphics.Geometrics.MetaGeometries;
using QUADATO.Harness.Graphics.Geometrics.MetaGeometries.Primitives;
using QUADATO.Harness.Graphics.Renderables.Lib3D;

namespace QUADATO.Harness.Graphics
{
	public class GraphicsInitializer : IAssemblyInitializer
	{
		public GraphicsInitializer()
		{
		}

		public void RegisterParsers(ClassSerializationInfoCollection serialization)
		{
			// Binds R3DRadialGrid to this type-name string as a user class, so stored entries
			// carrying that name resolve to this type.
			serialization.RegisterSimpleType(typeof(R3DRadialGrid), "CADTeam.Flexis.Graphics.Renderables.R3D.RadialGrid", Common.Persistence.Reflection.SerializeType.UserClass);

			// BREPMetaGeometryData is registered with its own parser object.
			serialization.RegisterType(typeof(BREPMetaGeometryData), new BREPMetaGeometryData.BREPMetageometryObjectParser());
		}

		public void RegisterIoC()
		{
			MetaGeometryDataRegistrator.Register();
		}
	}
}
