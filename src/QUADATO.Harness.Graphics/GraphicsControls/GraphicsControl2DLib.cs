using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.LrsSystem;
using QUADATO.Harness.Core.Events;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using System.Collections.Generic;
namespace QUADATO.Harness.Graphics.GraphicsControls
{
  /// <summary>
  /// A rajzoló LIB-es grafikus kontrol 2D-s funkcionalitásának szemantikáját megvalósító leszármazott osztály. Ksz.: Lib-es rajzoló szoftver.
	/// </summary>
	/// <threadsafety static="true" instance="false" />
	public class GraphicsControl2DLib : GraphicsControl2D
  {
    #region ctor and dtor

    public GraphicsControl2DLib(IGraphicsControl graphicsControl) : base(graphicsControl)
    {
      _zordermng = new ZOrderManager(_graphicControl, false);
    }
    /// <summary>
    /// The background is disposed only while _graphicControl is set, but the global grid is
    /// disposed either way.
    /// </summary>
    public override void Dispose()
    {
      try
      {
        if (_Backgrnd != null && _graphicControl != null)
        {
          _graphicControl.SceneManager.RemoveDirtyManagement(_Backgrnd);
          _graphicControl.EnvironmentObjects.Remove(_Backgrnd);
          _Backgrnd.Dispose();
        }//end of if

        if (_GGrid != null)
        {
          if (_graphicControl != null)
          {
            _graphicControl.SceneManager.RemoveDirtyManagement(_GGrid);
            _graphicControl.EnvironmentObjects.Remove(_GGrid);
          }
          _GGrid.Dispose();
        }//end of if
      }
      catch { } finally
      {
        base.Dispose();
      }
    }
    #endregion
    #region protected members
    protected R2DBackground _Backgrnd;
    protected R2DGlobalGrid _GGrid;
    #endregion
    #region public properties
    /// <summary>
    /// Gets the background environment renderable object of this control.
    /// </summary>
    public override R2DBackground Background => _Backgrnd;
    /// <summary>
    /// GlobalGrid.
    /// </summary>
    /// <remarks>Minél nagyobb nagyítású képünk van a képernyőn, annál kisebb léptékben kell megjeleníteni az objektumokat, így a képernyő mérete mindig állandó marad. Az objektumokat minél nagyobb léptékben jelenítjük meg, annál pontosabban tudjuk a pozícióját beállítani. A rajzolórács segítségével ez könnyebben elérhető.
    /// Ks.Globális (Global) Rácsmintázat</remarks>
    public override R2DGlobalGrid GlobalGrid => _GGrid;
    #endregion

    #region public overrides
    /// <summary>
    /// Creates the background and the global grid environment objects of the control.
    /// </summary>
    public override void SetUpSupportsObjects()
    {
      float vl_size;
      // Háttér
      float vl_linewidth = LibrarySettings.Instance.BackgroundLineWidth2D;
      LPattern vl_linepattern = LibrarySettings.Instance.BackgroundLinePattern2D;
      EPattern vl_epattern;
      FlexColor vl_linecolor = LibrarySettings.Instance.BackgroundLineColor2D;
      // A default size passes the size object through; otherwise its X and Y are given explicitly.
      if (LibrarySettings.Instance.BackgroundSize2D.IsDefaultSize())
      {
        _Backgrnd = new R2DBackground(LibrarySettings.Instance.BackgroundSize2D, vl_linewidth, vl_linepattern, vl_linecolor);
      }
      else
      {
        var vl_sizeX = LibrarySettings.Instance.BackgroundSize2D.Size.X;
        var vl_sizeY = LibrarySettings.Instance.BackgroundSize2D.Size.Y;
        _Backgrnd = new R2DBackground(vl_sizeX, vl_sizeY, vl_linewidth, vl_linepattern, vl_linecolor);
      }
      _Backgrnd.Name = Singleton<LRS>.Instance["Graphics", "R2DBackground", "R2DBackground"];
      _graphicControl.EnvironmentObjects.Add(_Backgrnd);
      // The background is shown but cannot be highlighted or selected. The grid below starts
      // hidden with the same restrictions.
      _Backgrnd.Visible = true;
      _Backgrnd.Highlightable = false;
      _Backgrnd.Selectable = false;

      // GlobalGrid
      vl_size = (float)LibrarySettings.Instance.GridCellWidth2D.NumVal;
      vl_linewidth = LibrarySettings.Instance.GridLineWidth2D;
      vl_epattern = LibrarySettings.Instance.GridLinePattern2D;
      vl_linecolor = LibrarySettings.Instance.GridLineColor2D;
      _GGrid = new R2DGlobalGrid(vl_size, (float)LibrarySettings.Instance.GridCellHeight2D.NumVal, vl_linewidth, vl_epattern, vl_linecolor);
      _GGrid.Name = Singleton<LRS>.Instance["Graphics", "R2DGlobalGrid", "R2DGlobalGrid"];
      _graphicControl.EnvironmentObjects.Add(_GGrid);
      _GGrid.Visible = false;
      _GGrid.Highlightable = false;
      _GGrid.Selectable = false;

      // Registration follows adding to EnvironmentObjects, matching the reverse order used in
      // Dispose.
      _graphicControl.SceneManager.AddDirtyManagement(_Backgrnd);
      _graphicControl.SceneManager.AddDirtyManagement(_GGrid);
    }
    /// <summary>
    /// Saves control specific settings.
    /// </summary>
    public override void onSaveCtrlSettings()
    {
      var dict = _graphicControl.SceneManager.CustomSettings;
      // With no CustomSettings dictionary, nothing is saved and no error is raised.
      if (dict != null)
      {
        dict["background"] = _Backgrnd;
        dict["globalgrid"] = _GGrid;
        dict["camera"] = _graphicControl.Camera;
      }
    }
    /// <summary>
    /// load Control specific features.
    /// </summary>
    public override void onLoadCtrlSettings()
    {
      var dict = _graphicControl.SceneManager.CustomSettings;
      // Nothing is restored from a missing or empty dictionary, and each absent key is skipped on
      // its own. SetUpSupportsObjects must have run first, since the stored values are applied
      // onto _Backgrnd and _GGrid.
      if (dict != null && dict.Count > 0)
      {
        //deserialize 2 rajzi object
        (_graphicControl.EnvironmentObjects as IBatchEditable).BeginEdit();
        if (dict.ContainsKey("background"))
        {
          R2DBackground lb = (R2DBackground)dict["background"];
          // The stored properties are copied onto the existing background, so the instance in
          // EnvironmentObjects and dirty management stays the same.
          _Backgrnd.SetBackgroundProps(lb.Size, lb.Width, lb.Pattern, lb.Color);
        }
        if (dict.ContainsKey("globalgrid"))
        {
          R2DGlobalGrid lg = (R2DGlobalGrid)dict["globalgrid"];
          _GGrid.SetGlobalGridProps(lg.Size, lg.Width, lg.PatternX, lg.Color);
        }
        (_graphicControl.EnvironmentObjects as IBatchEditable).EndEdit();

        //deserialize camera
        if (dict.ContainsKey("camera"))
        {
          // The stored camera replaces the current one; it is pointed back at this control before
          // UpdateOnly runs.
          _graphicControl.Camera = (Camera)dict["camera"];
          _graphicControl.Camera.GraphicControl = _graphicControl;
          _graphicControl.Camera.UpdateOnly();
        }//end of if

      }//end of if
    }
    /// <summary>
    /// 2D LIB-es control csak 2D-s objektumokat fogad a ránk húzott clipboardból.
    /// </summary>
    public override FlexClipboard.Type SupportedClipBoardTypeIn { get => FlexClipboard.Type.GRAPHICS_2D; }
    /// <summary>
    /// 2D LIB-es control csak 2D-s objektumokat ad bele clipboardba
    /// </summary>
    public override FlexClipboard.Type SupportedClipBoardTypeOut { get => FlexClipboard.Type.GRAPHICS_2D; }
    /// <summary>
    /// A mindenféle grafikus mutatású elemekre alkalmazott transzformációkat egyszerre csakis ezen renderable objektumra lehet végrehajtani
    /// </summary>
    public override IRenderableGroup GetGroupRenderable() => new R2DGroup(_graphicControl);
    #endregion
    protected override void OnSettingsChanged(object sender, EPEventArg e)
    {
      _graphicControl.SetBackGroundColor(LibrarySettings.Instance.Background2DColor1, LibrarySettings.Instance.Background2DColor1);
    }
  }
}
