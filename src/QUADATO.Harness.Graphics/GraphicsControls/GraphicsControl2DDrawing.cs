using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Nailboard;
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.LrsSystem;
using QUADATO.Harness.MathLib;
namespace QUADATO.Harness.Graphics.GraphicsControls
{
  /// <summary>
  /// A rajzoló nailboard-os grafikus kontrol 2D-s funkcionalitásának szemantikáját megvalósító leszármazott osztály. Ksz.: Nailboard.
	/// </summary>
	/// <threadsafety static="true" instance="false" />
	public abstract class GraphicsControl2DDrawing : GraphicsControl2D
  {
    #region protected membres
    protected R2DGlobalGrid _GGrid;
    protected R2DLocalRotateGrid _LRotGrid;
    protected R2DLocalShrinkGrid _LShrGrid;
    protected R2DAnchorRotate _AnchorRot;
    protected R2DAnchorShrink _AnchorShr;
    #endregion
    #region ctor and dtor

    public GraphicsControl2DDrawing(IGraphicsControl graphicsControl) : base(graphicsControl)
    {
      // The manager is created in the constructor, so it exists even if SetUpSupportsObjects never
      // runs; base.Dispose releases it.
      _zordermng = new ZOrderManager(_graphicControl, true);
    }
    public override void Dispose()
    {
      // Grids are removed before base.Dispose because the removal needs _graphicControl, which
      // base.Dispose sets to null.
      try
      {
        if (_AnchorRot != null)
          _AnchorRot.Dispose();
        if (_AnchorShr != null)
          _AnchorShr.Dispose();
        // Each grid is taken out of dirty management and EnvironmentObjects before it is disposed,
        // so the scene holds no disposed object.
        if (_LShrGrid != null && _graphicControl != null)
        {
          _graphicControl.SceneManager.RemoveDirtyManagement(_LShrGrid);
          _graphicControl.EnvironmentObjects.Remove(_LShrGrid);
          _LShrGrid.Dispose();
        }//end of if
        if (_GGrid != null && _graphicControl != null)
        {
          _graphicControl.SceneManager.RemoveDirtyManagement(_GGrid);
          _graphicControl.EnvironmentObjects.Remove(_GGrid);
          _GGrid.Dispose();
        }//end of if
        if (_LRotGrid != null && _graphicControl != null)
        {
          _graphicControl.SceneManager.RemoveDirtyManagement(_LRotGrid);
          _graphicControl.EnvironmentObjects.Remove(_LRotGrid);
          _LRotGrid.Dispose();
        }
      }
      catch { } finally
      {
        base.Dispose();
      }
    }
		#endregion

		#region public properties
    /// <summary>
    /// Gets the globalgrid environment renderable object of this control.
    /// </summary>
    /// <remarks>Minél nagyobb nagyítású képünk van a képernyőn, annál kisebb léptékben kell megjeleníteni az objektumokat, így a képernyő mérete mindig állandó marad. Az objektumokat minél nagyobb léptékben jelenítjük meg, annál pontosabban tudjuk a pozícióját beállítani. A rajzolórács segítségével ez könnyebben elérhető.
    /// Ks.Globális (Global) Rácsmintázat</remarks>
    public override R2DGlobalGrid GlobalGrid => _GGrid;
    /// <summary>
    /// Gets the _LocalRotateGrid environment renderable object of this control.
    /// </summary>
    public override R2DLocalRotateGrid LocalRotateGrid => _LRotGrid;
    /// <summary>
    /// Gets the _LocalShrinkGrid environment renderable object of this control.
    /// </summary>
    public override R2DLocalShrinkGrid LocalShrinkGrid => _LShrGrid;
    #endregion
    #region public overrides

    public override void SetUpSupportsObjects()
    {
      // With no ProjectSettings available, a fresh default instance supplies the grid values.
      var p = StudioSettings.Instance.Project as ProjectSettings;
      if (p == null)
        p = new ProjectSettings();

      var vl_size = (float)p.GridCellWidth2D.NumVal;
      var vl_linewidth = p.GridLineWidth2D;
      var vl_epattern = p.GridLinePattern2D;
      var vl_linecolor = p.GridLineColor2D;
      // Each call builds and adds a new set of grids without removing earlier ones, so this is
      // meant to run once per control.
      _GGrid = new R2DGlobalGrid(vl_size, (float)p.GridCellHeight2D.NumVal, vl_linewidth, vl_epattern, vl_linecolor);
      _GGrid.Name = Singleton<LRS>.Instance["Graphics", "R2DGlobalGrid", "R2DGlobalGrid"];
      _graphicControl.EnvironmentObjects.Add(_GGrid);
      _GGrid.Visible = false;

      var vl_angle = (float)p.LRotGridAngleSpacing2D.NumVal;
      vl_linewidth = p.LRotGridLineWidth2D;
      vl_epattern = p.LRotGridLinePattern2D;
      vl_linecolor = p.LRotGridLineColor2D;

      _LRotGrid = new R2DLocalRotateGrid(Point3.Zero, 1f, vl_angle, vl_linewidth, vl_epattern, vl_linecolor);
      _graphicControl.EnvironmentObjects.Add(_LRotGrid);
      // All three grids start hidden.
      _LRotGrid.Visible = false;

      vl_angle = (float)p.LShrGridAngleSpacing2D.NumVal;
      var vl_lowangle = 0f;
      var vl_percentratio = (float)p.LShrGridPercentRatio2D.NumVal;
      var vl_MultipleRatio = p.LShrGridMultipleRatio2D;
      vl_linewidth = p.LShrGridLineWidth2D;
      vl_epattern = p.LShrGridLinePattern2D;
      vl_linecolor = p.LShrGridLineColor2D;
      _LShrGrid = new R2DLocalShrinkGrid(Point3.Zero, 1f, vl_angle, vl_lowangle,
                                        vl_percentratio, vl_MultipleRatio, vl_linewidth,
                                        vl_epattern, vl_linecolor);
      _graphicControl.EnvironmentObjects.Add(_LShrGrid);
      _LShrGrid.Visible = false;

      // Grids are registered for dirty management only after they are in EnvironmentObjects;
      // Dispose undoes the two steps in reverse order.
      _graphicControl.SceneManager.AddDirtyManagement(_LShrGrid);
      _graphicControl.SceneManager.AddDirtyManagement(_GGrid);
      _graphicControl.SceneManager.AddDirtyManagement(_LRotGrid);
    }
    /// <summary>
    /// Gets/sets the anchor rotation renderable in 2D renderable renderer.
    /// </summary>
    public override R2DAnchorRotate AnchorRotate2DManipulator { 
      get => _AnchorRot; 
      set => _AnchorRot = value; 
    }
    /// <summary>
    /// Gets/sets the anchor shrink renderable in 2D renderable renderer.
    /// </summary>
    public override R2DAnchorShrink AnchorShrink2DManipulator { 
      get => _AnchorShr; 
      set => _AnchorShr = value; 
    }
    /// <summary>
    /// A ránk húzott clipboardból fogadott objektumok típusa.
    /// </summary>
    public override FlexClipboard.Type SupportedClipBoardTypeIn { get => FlexClipboard.Type.GRAPHICS_2D_AND_DRAWING; }
    /// <summary>
    /// A clipboardba adott objektumok típusa.
    /// </summary>
    public override FlexClipboard.Type SupportedClipBoardTypeOut { get => FlexClipboard.Type.GRAPHICS_2D_AND_DRAWING; }
    public override IRenderableGroup GetGroupRenderable()
    {
      // Callers must handle null here, unlike the Lib control, which returns a new group.
      return null;
    }
		#endregion
  }
}
