/*
 * A shared singleton that loads a graphics plugin implementing IGraphicsLoader from the folder of
 * the executing assembly, starting with the default plugin. It hands library and control requests
 * on to that plugin. ChangePlugin reloads a different plugin and resets GraphicsLibrary. One
 * GetNewControl overload also swaps a placeholder WinForms control for the new one.
 */
using System.Windows.Forms;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Plugins;
using QUADATO.Harness.Core.Graphicals;
using System.IO;
using System.Reflection;
using System.Diagnostics;
namespace QUADATO.Harness.Graphics.GraphicsControls
{
  public static class DefaultGraphics
  {
    public static PluginInfo Plugin = new PluginInfo("QUADATO.Harness.Graphics.Hoops.dll", "Hoops");
  }

  public class GraphicCtrlLoader : Singleton<GraphicCtrlLoader>
  {
    IGraphicsLoader _loader;
    protected GraphicCtrlLoader()
    {
      Init(DefaultGraphics.Plugin);
    }
    private void Init(PluginInfo psi)
    {
      // Looks up the plugin in the directory that holds this assembly, not in the working
      // directory.
      _loader = DynamicLoader.GetPlugin<IGraphicsLoader>(new PluginInfo(psi.Assembly, psi.Name), Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
      // Trace.Assert only reports the failure, so _loader can stay null, and GetLibrary or
      // GetNewControl would then throw NullReferenceException.
      Trace.Assert(_loader != null);
      GraphicsLibrary.Reset();
    }
    public static void ChangePlugin(PluginInfo psi)
    {
      // Reloads the plugin on the shared instance. Controls created earlier are not replaced.
      Instance.Init(psi);
    }
    public GraphicsLibrary GetLibrary()
    {
      return _loader.LoadLibrary();
    }
    public IGraphicsControl GetNewControl(GRAPHIC_CONTROL_TYPE type, DriverType driver, AntialiasingType antialias)
    {
      return _loader.LoadControl(type, driver, antialias);
    }

    /// <summary>
    /// takeOptionsFrom must have a parent, or the Remove call throws. The plugin's control must be
    /// a WinForms Control, or the cast throws. A placeholder named "view1" yields "ldr_view1". The
    /// new control is added at the end of the parent's Controls, not at the placeholder's index.
    /// </summary>
    public IGraphicsControl GetNewControl(Control takeOptionsFrom, GRAPHIC_CONTROL_TYPE type, DriverType driver, AntialiasingType antialias)
    {
      IGraphicsControl graphicsControl = GetNewControl(type, driver, antialias);
      Control ctrl = (Control)graphicsControl;
      ctrl.Name = "ldr_" + takeOptionsFrom.Name;
      ctrl.Dock = takeOptionsFrom.Dock;
      ctrl.Location = takeOptionsFrom.Location;
      ctrl.Size = takeOptionsFrom.Size;
      ctrl.Anchor = takeOptionsFrom.Anchor;
      ctrl.Tag = takeOptionsFrom.Tag;
      Control parent = takeOptionsFrom.Parent;
      // Removes the placeholder before disposing it, so the parent never holds a disposed child.
      parent.Controls.Remove(takeOptionsFrom);
      parent.Controls.Add(ctrl);
      takeOptionsFrom.Dispose();
      return graphicsControl;
    }
  }
}
