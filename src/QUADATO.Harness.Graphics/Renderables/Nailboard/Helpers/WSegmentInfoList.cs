/*
 * Serializable list of WSegmentInfo under its own serialized class name; the second constructor
 * copies the elements of any sequence.
 */
using System;
using System.Collections.Generic;

using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers {
  [Serializable, SerializedClass("wsegmentinfolst")]
  public class WSegmentInfoList : List<WSegmentInfo> {
    public WSegmentInfoList() : base() {
    }
    public WSegmentInfoList(IEnumerable<WSegmentInfo> sr) : base(sr) {
    }
  }
}
