/*
 * Checks the static container, the plug-in loader, and the registrations that TableColumns and
 * BoxGeometry resolve. The nested ColumnService serves as both the attribute-registered singleton
 * for IReportColumnServiceForNailboard and the plug-in loaded by file name from this test
 * assembly. Container state is static, so registrations made here stay visible to other tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUADATO.Harness.Common.IoC;
using QUADATO.Harness.Common.Plugins;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.MetaGeometries;
using QUADATO.Harness.Graphics.Geometrics.MetaGeometries.Primitives;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using Xunit;

namespace QUADATO.Harness.Graphics.Tests
{
    public class CommonTests
    {
        [Fact]
        public void TableColumns_Init_TakesItsColumnsFromTheServiceMarkedForTheContainer()
        {
            // true makes TableColumns fill itself from the container's column service.
            var columns = new TableColumns(true);

            // Name and Length come from ColumnService.GetColumns, but only Name is flagged
            // visible.
            Assert.Equal(new[] { "Name", "Length" }, columns.Keys);
            Assert.Equal(new[] { "Name" }, columns.GetVisibleColumns());
            // Resolving twice must give one object because ColumnService is registered as
            // Singleton.
            Assert.Same(SimpleIoCContainer.GetInstance<IReportColumnServiceForNailboard>(), SimpleIoCContainer.GetInstance<IReportColumnServiceForNailboard>());
        }

        [Fact]
        public void MetaGeometryDataRegistrator_RegistersTheShapesByName_ANewInstanceForEachRequest()
        {
            MetaGeometryDataRegistrator.Register();

            var box = new BoxGeometry();

            // Registration supplies the box with six geometries.
            Assert.Equal(6, box.Geometries.Count);
            // Two reads of Geometries must give different lists, since each request creates a new
            // instance.
            Assert.NotSame(box.Geometries, box.Geometries);
            // Shapes are looked up by the text of their GeometryType value.
            Assert.IsType<SphereMetaGeometryData>(SimpleIoCContainer.GetInstance<IMetaGeometryData>(GeometryType.Sphere.ToString()));
        }

        [Fact]
        public void Container_DefaultRegistrationWinsOverNamedOnes_SameNameReplaces()
        {
            SimpleIoCContainer.Register<ICloneable>(LifeDefinition.PerResolve, () => new[] { "a" }, "a");
            // While only the named "a" exists, an unnamed request still returns it.
            Assert.Equal("a", ((string[])SimpleIoCContainer.GetInstance<ICloneable>())[0]);
            SimpleIoCContainer.Register<ICloneable>(LifeDefinition.PerResolve, () => new[] { "default" });
            SimpleIoCContainer.Register<ICloneable>(LifeDefinition.PerResolve, () => new[] { "new a" }, "a");

            // Once a default exists, the unnamed request returns it instead of "a".
            Assert.Equal("default", ((string[])SimpleIoCContainer.GetInstance<ICloneable>())[0]);
            Assert.Equal("new a", ((string[])SimpleIoCContainer.GetInstance<ICloneable>("a"))[0]);
            // The second "a" replaced the first, so only the default and "a" remain, two in all.
            Assert.Equal(2, SimpleIoCContainer.GetInstances<ICloneable>().Count());
            // An unknown name gives null rather than throwing.
            Assert.Null(SimpleIoCContainer.GetInstance<ICloneable>("c"));
        }

        [Fact]
        public void DynamicLoader_GetPlugin_LoadsTheNamedAssemblyFromTheFolder()
        {
            string path = typeof(CommonTests).Assembly.Location;

            // The loader is given the file name of this test assembly and its folder.
            var plugin = DynamicLoader.GetPlugin<IReportColumnServiceForNailboard>(new PluginInfo(Path.GetFileName(path), "Tests"), Path.GetDirectoryName(path));

            Assert.IsType<ColumnService>(plugin);
            // A file that does not exist in the folder gives null.
            Assert.Null(DynamicLoader.GetPlugin<IReportColumnServiceForNailboard>(new PluginInfo("Missing.Plugin.dll", "Missing"), Path.GetDirectoryName(path)));
        }

        /// <summary>Column service of the tests, found by the container through its attribute and loaded as plug-in.</summary>
        [IoCRegister(typeof(IReportColumnServiceForNailboard), LifeDefinition.Singleton)]
        public class ColumnService : IReportColumnServiceForNailboard
        {
            public void GetColumns(ITableColumns columns)
            {
                // Name is added as visible and Length as hidden, which is what TableColumns_Init
                // expects.
                columns.Add("Name", true);
                columns.Add("Length", false);
            }

            public void UpdateColumnsList(ITableColumns columns, object flexNailboard)
            {
            }

            public List<string> GetColOrder(ITableColumns columns)
            {
                // The order of the columns follows the order of their keys.
                return columns.Keys.ToList();
            }
        }
    }
}
