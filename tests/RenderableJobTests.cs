/*
 * Puts library renderables into the program's main form and checks them at work: a polycylinder
 * highlight keeps the control points it is given, a dimension sub-symbol keeps its text direction
 * inside a 3D imported symbol, and a connector symbol on a cable drawing offers its child's points
 * as key points. Each test starts the library before making its form.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.App;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Graphics.Renderables.CableDrawing;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.Graphics.Renderables.Workdesk;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using Xunit;

namespace QUADATO.Harness.Graphics.Tests
{
    /// <summary>
    /// Renderables of the library at work in a view of the program: bend highlights, imported vector symbols in 3D, key points of a connector symbol on a cable drawing.
    /// </summary>
    [Collection("WinForms")]
    public class RenderableJobTests
    {
        /// <summary>Keeps the form from installing its synchronization context on the test thread.</summary>
        public RenderableJobTests()
        {
            // Set before any form is made in a test.
            WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        [Fact]
        public void PolycylinderHighlight_GivesBackTheControlPointsItWasGiven()
        {
            Program.StartLibrary();
            using (var form = new MainForm(false, null))
            {
                // The form's view serves as the renderable's parameters.
                var highlight = new R3DPolycylinderHighlight(1f, (IRenderableParams)form.View);
                form.View.Scene.Add(highlight);
                var points = new Point3List { new Point3(0f, 0f, 0f), new Point3(10f, 0f, 0f), new Point3(10f, 10f, 0f) };
                // One list of three points, read back below point for point in the same order.
                highlight.ControlPoints = new[] { points };
                Assert.Equal(points.ToList(), highlight.ControlPoints.Single().ToList());
            }
        }

        [Fact]
        public void OldDimensionInAnImportedVectorSymbol_KeepsItsTextDirection()
        {
            Program.StartLibrary();
            using (var form = new MainForm(false, null))
            {
                var symbol = new R3DImportedVectorSymbol((IRenderableParams)form.View);
                form.View.Scene.Add(symbol);
                // Adding the sub-symbol creates one 3D child, whose type is checked below.
                symbol.Add(new ImportedVectorSubSymbolDim(new Point3(1f, 2f, 0f), FlexFont.Default, 0.5f));
                var dim = Assert.IsType<R3DImportedVectorSubSymbolDim>(((IParentOf<IRenderable>)symbol).Children.Single());
                // The direction 0.5 given to the sub-symbol must survive on the 3D child.
                Assert.Equal(0.5f, dim.Direction);
            }
        }

        [Fact]
        public void ConnectorSymbol_KeyPointsAreThoseOfItsChildren()
        {
            Program.StartLibrary();
            using (var form = new MainForm(true, null))
            {
                var symbol = new R2DCConnectorSymbol(FlexColor.Red);
                form.View.Scene.Add(symbol);
                symbol.Add(new R2DLine(new Point3(0f, 0f, 0f), new Point3(0.01f, 0f, 0f), false));
                // The symbol is updated after its child line is added and before key points are
                // asked for.
                symbol.Update();
                List<Point3> keyPoints = symbol.PrepareKeyPoints(new FMouseEventArgs(null));
                // The line's far end (0.01, 0, 0) must be among the key points, within 1e-5.
                Assert.Contains(keyPoints, p => p.Distance(new Point3(0.01f, 0f, 0f)) < 1e-5f);
            }
        }
    }
}
