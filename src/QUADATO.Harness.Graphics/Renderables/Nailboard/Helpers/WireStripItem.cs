/*
 * Holds one strip outline as a point list; CreateStripsFromPoints fills it with four corners, and
 * ToPoints returns them in a new array.
 */
using System.Collections.Generic;
using System.Linq;

using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers {
  public class WireStripItem {
    protected List<Point3> Points;

    public WireStripItem() {
      Points = new List<Point3>();
    }

    public WireStripItem(params Point3[] points) {
      Points = new List<Point3>();
      Points.AddRange(points);
    }

    public Point3[] ToPoints() {
      return Points.ToArray();
    }
  }
}
