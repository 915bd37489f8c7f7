/*
 * Draws the stripped end of a wire from WireEndData as a thin black outline around the stripped
 * length. When a coating length is given, it also draws two filled black bands from the start of
 * the wire. Setting WireEndData requests a full update. Create reads the points, the lengths and
 * the renderable's Width each time it runs, and draws nothing of its own when the data or the
 * stripping length is missing.
 */
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
  /// <summary>
  /// Wire end with specified length
  /// </summary>
  [System.Serializable]
  [SerializedClass("r2_wireEnd")]
  public class R2DWireEnd : BaseWorkStatic2DRenderable, I2DFillingExportable
  {
    /// <summary>
    /// Only the end type carries a SerializedAttribute; it is set at construction and has no
    /// setter.
    /// </summary>
    [SerializedAttribute("endType")]
    private WireEndType _endType;
    private WireEndData _wireEndData;

    public WireEndType EndType
    {
      get { return _endType; }
    }
    
    public WireEndData WireEndData
    {
      get { return _wireEndData; }
      set
      {
        _wireEndData = value; 
        // A full update is requested on every assignment, including null.
        _TryUpdate(RenderableUpdateType.All);
      }
    } 

    public R2DWireEnd()
    {
      _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.FACE;
      _Highlightable = true;
      _Selectable = true;
      _TransferSelectionAct = true;
    }

    /// <summary>
    /// Unlike the parameterless constructor, stores the end type and can register the instance at
    /// once.
    /// </summary>
    public R2DWireEnd(WireEndType endType, bool register)
    {
      _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.FACE;
      _TransferSelectionAct = true;
      _Highlightable = true;
      _Selectable = true;
      _endType = endType;
      if (register) Register();
    }

    protected override void Create()
    {
      base.Create();
      if (_wireEndData == null) return;

      if (!_wireEndData.StrippingLength.HasValue) return;

      Vector3 lengthDirVec;
      {
        // Unit vector from StartPoint towards EndPoint; every later length is measured along it
        // and every band offset across it.
        Vector3 wireDirVec = _wireEndData.EndPoint - _wireEndData.StartPoint;
        wireDirVec.Normalize();
        lengthDirVec = wireDirVec;
      }

      // Draw stripping length with border around
      Point3 strippedEndPt = _wireEndData.StartPoint +
                             _wireEndData.StrippingLength.Value * lengthDirVec;
      // Example: start (0,0,0), end (10,0,0) and StrippingLength 4 give strippedEndPt (4,0,0), and
      // the contour covers that segment with the wire's Width.
      Point3[] wireConPts =
        WirePolygonHelper.CreateContourFromPoints(
          new Point3[] {_wireEndData.StartPoint, strippedEndPt},
          Width);

      if (wireConPts != null && wireConPts.Length > 0)
      {
        // Black as default
        GraphicsLibrary.Instance.SetLinePattern(LPattern.Solid, LCap.Flat,
          LCap.Flat);
        GraphicsLibrary.Instance.SetLineWidth(0.00025f, false);
        GraphicsLibrary.Instance.SetColor(GRAPH_TYPE.LINE, FlexColor.Black);

        List<Point3> boundaryList = new List<Point3>(wireConPts);
        // Repeating the first point closes the outline when it is drawn as a polyline.
        boundaryList.Add(new Point3(boundaryList.First()));
        GraphicsLibrary.Instance.InsertPolyline(boundaryList.ToArray());
      }


      // Draw stripped width: coating (Ummantelung) as mark
      if (_wireEndData.CoatingLength.HasValue)
      {
        // A zero or negative coating length ends Create without the mark.
        if (_wireEndData.CoatingLength.Value <= 0.0f) return;

        // Each band is a third of the wire width, and its axis sits that same distance to one side
        // of the wire axis.
        float coatingMarkWidth = Width / 3.0f;

        // Upper half line
        Point3 contourUpperListBegin = _wireEndData.StartPoint +
                                      coatingMarkWidth *
                                      new Vector3(-lengthDirVec.Y,
                                        lengthDirVec.X,
                                        0.0f);

        // (-Y, X) and (Y, -X) are the two in-plane perpendiculars of the direction. Example:
        // direction (1,0,0) with Width 0.9 puts the upper band axis at y = +0.3 and the lower at y
        // = -0.3, both running CoatingLength along x.
        Point3 contourUpperListEnd = contourUpperListBegin +
                                    _wireEndData.CoatingLength.Value *
                                    lengthDirVec;

        // Lower half line
        Point3 contourLowerListBegin = _wireEndData.StartPoint +
                                      coatingMarkWidth * new Vector3(
                                        lengthDirVec.Y,
                                        -lengthDirVec.X,
                                        0.0f);
        Point3 contourLowerListEnd = contourLowerListBegin +
                                    _wireEndData.CoatingLength.Value *
                                    lengthDirVec;

        Point3[] coatingMarkConPtsUpper =
          WirePolygonHelper.CreateContourFromPoints(
            new Point3[] {contourUpperListBegin, contourUpperListEnd},
            coatingMarkWidth);
        Point3[] coatingMarkConPtsLower =
          WirePolygonHelper.CreateContourFromPoints(
            new Point3[] {contourLowerListBegin, contourLowerListEnd},
            coatingMarkWidth);

        // Settings: Black is default
        GraphicsLibrary.Instance.SetColor(GRAPH_TYPE.ALL, FlexColor.Black);
        // Color here is set for GRAPH_TYPE.ALL, not only LINE as for the outline.
        GraphicsLibrary.Instance.InsertPolygon(coatingMarkConPtsUpper);
        GraphicsLibrary.Instance.InsertPolygon(coatingMarkConPtsLower);
      }
    }

    public override void FlipPoints(FlipMethod flip, Point3 center)
    {
    }
  }
}
