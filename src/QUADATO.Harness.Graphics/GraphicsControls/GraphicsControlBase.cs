using System;
using System.Windows.Forms;
using QUADATO.Harness.Common;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Core.Events;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Geometrics;
using System.Runtime.InteropServices;

namespace QUADATO.Harness.Graphics.GraphicsControls
{
  /// <remarks>
	/// Ez az absztrakt ős osztály grafikus kontrol megjelenítés nélküli kontext nélküli közös műveleteit fogalja egységbe. Ez a grafikus kontrol objektumok absztrakt ősosztálya. A GraphicsControlBase absztrakt ős osztályt minden testreszabott grafikus kontrol implementációnak ezt kell leszármaztatnia. 
	/// </remarks>
  /// <threadsafety static="true" instance="false" />
  public abstract class GraphicsControlBase : Control, IRenderableParams
  {
		#region interface IGraphicControl redefinitions
    public abstract double GetWindowAspectRatio();
    public abstract void ForceInit();
    #endregion

    #region MouseHover implementation

    // native methods to override OnMouseHover

    private struct TRACKMOUSEEVENT
    {
      public       uint   cbSize;
      public       uint   dwFlags;
      public       IntPtr hwndTrack;
      public       uint   dwHoverTime;
    }
    const uint  TME_HOVER =     0x00000001;
    const uint  TME_LEAVE =     0x00000002;
    /// <summary>
    /// HOVER_DEFAULT asks for the system hover time.
    /// </summary>
    const uint  HOVER_DEFAULT = 0xFFFFFFFF;

    private static class USER32
    {
      [DllImport("user32.dll")]
      public static extern bool TrackMouseEvent(ref TRACKMOUSEEVENT lpEventTrack);
    }

    /// <summary>
    /// Windows stops hover tracking after reporting a hover. Requesting it again here lets
    /// MouseHover fire repeatedly while the pointer stays over the control.
    /// </summary>
    protected override void OnMouseHover(EventArgs e)
    {
      base.OnMouseHover(e);

      var mouse_event = new TRACKMOUSEEVENT();
      mouse_event.hwndTrack = this.Handle;
      mouse_event.dwFlags = TME_HOVER;
      mouse_event.dwHoverTime = HOVER_DEFAULT;
      // cbSize must hold the structure size before the call.
      mouse_event.cbSize = (uint)Marshal.SizeOf(mouse_event);
      try { USER32.TrackMouseEvent(ref mouse_event); } catch (EntryPointNotFoundException) { } catch (DllNotFoundException) { } // no user32 under Mono
    }
    #endregion

    #region ViewChanged - CameraUpdated event
    public event EventHandler CameraUpdated;
    protected void OnCameraUpdated()
    {
      CameraUpdated.Fire(this, null);
    }
    #endregion

    #region MouseLeave
    public event EventHandler MouseLeft;
    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      MouseLeft.Fire(this, e);
    }
		#endregion

		#region Interface IGraphicControl Implementations

		#region RenderInfo creation mechanism
		LoadingContext _loadingContext;
		/// <summary>
		/// Represents the <see cref="LoadingContext"/> object that exists during the lifespan of the loading process of a document, and then it is set to null. This property returns null if object is not in the loading state. (read-write)
		/// </summary>
		public LoadingContext LoadingContext
		{
			get { return _loadingContext; }
			set { _loadingContext = value; }
		}
    #endregion

    #endregion

    #region IDisposable Members
    /// <summary>
    /// The loading context is checked and disposed whatever the disposing flag is. It is then
    /// cleared, so a second Dispose skips it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (_loadingContext != null)
      {
        _loadingContext.TestRegisteredSerializers(true);
        _loadingContext.Dispose();
        _loadingContext = null;
      }
      base.Dispose(disposing);
    }
    #endregion

    #region generic form of IRenderableParams property
    
    /// <summary>
    /// Controls whether the grafikus control renders its own content again and blits back
    /// if a paint event received.
    /// </summary>
    public bool AllowRedraw { get; set; }
    #endregion

  }
}
