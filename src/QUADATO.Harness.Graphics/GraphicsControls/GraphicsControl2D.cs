using System.Collections.Generic;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Core.Events;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Nailboard;
using QUADATO.Harness.Graphics.Operators;

namespace QUADATO.Harness.Graphics.GraphicsControls
{
  /// <summary>
  /// GraphicsControl2D helper kommunikátor.
  /// </summary>
  /// <param name="OldHelper">Régi.</param>
  /// <param name="NewHelper">Új.</param>
  public delegate void GrphCtrl2DHelperChanged(HELPER_TYPE OldHelper, HELPER_TYPE NewHelper);

	/// <summary>
	/// Ez az absztrakt ős osztály képviseli a grafikus kontrol objektum 2D-s specifikus műveleteit. Ez az absztrakt ős osztály nem képviseli egyetlen üzleti logikát sem, minden '2D'-s nézetű rajzló üzleti logikája ebből az osztályból származik le.
	/// </summary>
	/// <threadsafety static="true" instance="false" />
	public abstract class GraphicsControl2D : IGraphicsControl2D, System.IDisposable
	{
    protected IGraphicsControl _graphicControl;
    #region ctors, dtors

    /// <summary>
    /// The handler stays registered with EventProvider until Dispose runs; a control that is never
    /// disposed stays subscribed.
    /// </summary>
    public GraphicsControl2D(IGraphicsControl graphicsControl)
    {
      _graphicControl = graphicsControl;
      Singleton<EventProvider>.Instance.Register(NamedEvents.LibrarySettingsChanged, OnSettingsChanged);
    }
    public virtual void Dispose()
    {
      // A null _graphicControl marks the control as disposed, so repeated calls return here. A
      // control constructed with null never deregisters its handler.
      if (_graphicControl == null) return;

      Singleton<EventProvider>.Instance.DeRegister(NamedEvents.LibrarySettingsChanged, OnSettingsChanged);

      // Exceptions from the disposals below are swallowed. The first one that throws skips the
      // rest, but finally still marks the control as disposed.
      try
      {
        // Whatever is assigned through ZOrderMng and the manipulator setters is disposed here, so
        // this control owns those objects.
        if (_zordermng != null)
          _zordermng.Dispose();

        if (_rot2Dman != null)
          _rot2Dman.Dispose();

        if (_transl2Dman != null)
          _transl2Dman.Dispose();

        if (_scale2Dman != null)
          _scale2Dman.Dispose();

      }
      catch { }
      finally
      {
        _graphicControl = null;
      }
    }
    #endregion

    #region IGraphicsControl2D Members
    
    #region abtractions
    protected abstract void OnSettingsChanged(object sender, EPEventArg e);

    public abstract FlexClipboard.Type SupportedClipBoardTypeIn { get; }

    public abstract FlexClipboard.Type SupportedClipBoardTypeOut { get; }

    public abstract IRenderableGroup GetGroupRenderable();
    #endregion
    #region HelperType Handling
    /// <summary>
    /// Holds the enum's zero value until HelperType is first set.
    /// </summary>
    HELPER_TYPE _helpertype;

    /// <summary>
    /// esemény, amikor vált a helper objektum
    /// </summary>
    public event GrphCtrl2DHelperChanged HelperChanged;

    /// <summary>
    /// Aktuális helper típusa (csak rajz módban van értelme)
    /// </summary>
    public HELPER_TYPE HelperType
    {
      get { return _helpertype; }
      // HelperChanged is raised on every set, even when the new value equals the old one.
      set
      {
        var oldht = _helpertype;
        _helpertype = value;
        OnHelperChanged(oldht, _helpertype);

      }
    }
    private void OnHelperChanged(HELPER_TYPE OldHelper, HELPER_TYPE NewHelper)
    {
      if (HelperChanged != null)
        HelperChanged(OldHelper, NewHelper);
    }
    #endregion

    #region backgrounds
    /// <summary>
    /// Background. Az Ős osztályban null a value.
    /// </summary>
    public virtual R2DBackground Background => null;

    /// <summary>
    /// GlobalGrid. Az Ős osztályban null a value.
    /// </summary>
    /// <remarks>Minél nagyobb nagyítású képünk van a képernyőn, annál kisebb léptékben kell megjeleníteni az objektumokat, így a képernyő mérete mindig állandó marad. Az objektumokat minél nagyobb léptékben jelenítjük meg, annál pontosabban tudjuk a pozícióját beállítani. A rajzolórács segítségével ez könnyebben elérhető.
    /// Ks.Globális (Global) Rácsmintázat</remarks>
    public virtual R2DGlobalGrid GlobalGrid => null;

    /// <summary>
    /// LocalRotateGrid (Lokális Forgató Rácsmintázat). Az Ős osztályban null a value.
    /// </summary>
    public virtual R2DLocalRotateGrid LocalRotateGrid => null;

    /// <summary>
    /// LocalShrinkGrid (Lokális Tömörítő Rácsmintázat). Az Ős osztályban null a value.
    /// </summary>
    public virtual R2DLocalShrinkGrid LocalShrinkGrid => null;

    /// <summary>
    /// Ez az ős osztály nem hozza létre a segéd objektumokat, ezt a leszármazott osztályok végzik.
    /// </summary>
    public virtual void SetUpSupportsObjects() { }
    #endregion

    #region drawing helpers
    #region clips
    IRenderable _clipPoints;
    /// <summary>
    /// ClipPoints, GripPoints and LinkLines are not released by Dispose; whoever assigns them keeps
    /// ownership.
    /// </summary>
    public IRenderable ClipPoints
    {
      get { return _clipPoints; }
      set { _clipPoints = value; }
    }
    
    #endregion

    #region grips
    IRenderable _gripPoints;
    /// <summary>
    /// select gripek want to draw grip points into this class
    /// </summary>
    public IRenderable GripPoints
    {
      get { return _gripPoints; }
      set { _gripPoints = value; }
    }
    #endregion

    IRenderable _linkLines;
    public IRenderable LinkLines
    {
      get { return _linkLines; }
      set { _linkLines = value; }
    }
    #endregion

    #region Z-Order Management
    protected ZOrderManager _zordermng;
    public ZOrderManager ZOrderMng
    {
      get { return _zordermng; }
      set
      {
        _zordermng = value;
      }
    }
    #endregion

    #region 2D Forgató Manipulátor
    R2DRotateManipulator _rot2Dman;
    /// <summary>
    /// Forgató Manipulátor.
    /// </summary>
    public R2DRotateManipulator Rotation2DManipulator
    {
      get { return _rot2Dman; }
      set { _rot2Dman = value; }
    }

    #endregion

		#region 2D Translate Manipulator
    R2DTranslateManipulator _transl2Dman;
    /// <summary>
    /// TranslateManipulator.
    /// </summary>
    public R2DTranslateManipulator Translate2DManipulator
    {
      get { return _transl2Dman; }
      set { _transl2Dman = value; }
    }

    #endregion

    #region 2D Scale Manipulator
    R2DScaleManipulator _scale2Dman;
    /// <summary>
    /// Scale Manipulator.
    /// </summary>
    public R2DScaleManipulator Scale2DManipulator
    {
      get { return _scale2Dman; }
      set { _scale2Dman = value; }
    }

    #endregion

    #region Anchors
    /// <summary>
    /// AnchorRotate. Az Ős osztályban null a value.
    /// </summary>
    public virtual R2DAnchorRotate AnchorRotate2DManipulator { get => null; set { } }

    /// <summary>
    /// AnchorShrink. Az Ős osztályban null a value.
    /// </summary>
    public virtual R2DAnchorShrink AnchorShrink2DManipulator { get => null; set { } }
		#endregion

		#endregion

		#region control settings persistence

		/// <summary>
		/// Saves control specific settings.
		/// </summary>
		public virtual void onSaveCtrlSettings() { }
    /// <summary>
    /// Load 
    /// </summary>
    public virtual void onLoadCtrlSettings(){}
    #endregion

    /// <summary>
    /// rndrs must not be null. An empty list only clears the grips. Null entries are skipped, and
    /// so are renderables whose DisabledActions contain ShowGrips. With no GripPoints assigned, the
    /// call does nothing.
    /// </summary>
    public void RefreshGrips(List<IGrippable> rndrs)
    {
      if (_gripPoints == null) return;
      if(rndrs.Count > 0)
      {
        // Both branches clear first, so the grips always show only the current list.
        _gripPoints.ClearChildren();
        foreach (var r in rndrs)
        {
          if (r == null) continue;
          // Every grippable passed in must also be an IRenderable, or this cast throws.
          if ((((IRenderable)r).DisabledActions & RenderableActionType.ShowGrips) != 0) continue;
          r.ShowGripPoints(_gripPoints);
        }//end of foreach
      } else
        _gripPoints.ClearChildren();
    }
	}
}
