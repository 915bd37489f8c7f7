/*
 * Assigns and rearranges RenderPriority values of 2D layer renderables so that drawing order
 * follows the layer first and then the order within a layer. Each layer L owns a band of 100000
 * values starting at 15900000 - L*100000, so layer 0 sits highest and layer 149 lowest. The
 * per-layer _min and _max offsets bound the used part of each band, and the Get*PriorityInLayer
 * helpers advance them. When a band fills up, OptimizeLayer renumbers that layer's scene children
 * compactly and resets its bounds. A before-add event handler gives each new scene object the next
 * slot in its layer and numbers grids and backgrounds in fixed low ranges.
 */
using QUADATO.Harness.Core.Events;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Common;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using System;
using QUADATO.Harness.Graphics.Renderables.Nailboard;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Core.Controls;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Operators
{
  public class ZOrderManager
  {
    /// <summary>
    /// Gates only OnAdded; when false, objects being added are left with whatever priority they
    /// already had.
    /// </summary>
    private bool _isSwitchOn;
    /// <summary>
    /// When false, SetRenderPriority drops the layer band and stores 500000 plus the in-band
    /// offset, and GetRenderPriority maps that back for comparisons.
    /// </summary>
    private bool _layerSupport;
    private const int GRID_PRIORITY = 100000;
    private const int BACKGROUND_PRIORITY = 200000;
    private const int LIBRARY_START_PRIORITY = 500000;
    /// <summary>
    /// Base of layer 0; layer L's band starts at this value minus L*100000, so layer 149 starts at
    /// 1000000.
    /// </summary>
    private const int DEFAULT_LAYER_PRIORITY = 15900000;
    private const int LAYER_START_PRIORITY = 20000;
    public const int LAYER_STEP_PRIORITY = 100000;
    private const int STANDARD_STEP_PRIORITY = 100000;
    public const int LAYERS_COUNT = 150;
    private const int LAYER_MIN = 0;
    private const int LAYER_MAX = 149;
    /// <summary>
    /// SortRenderables keys duplicate priorities from here upward, so duplicates sort after every
    /// real priority, in the order they were found.
    /// </summary>
    private const int UNREAL_MAX_PRIORITY = 100000000;
    /// <summary>
    /// Per layer, the highest and lowest offsets handed out inside the band (0 to 99999); these are
    /// offsets, not absolute priorities.
    /// </summary>
    private Dictionary<int, int> _max;
    private Dictionary<int, int> _min;
    /// <summary>
    /// Rolling counters for grid and background priorities; see OnAdded.
    /// </summary>
    private int _gridCnt;
    private int _bckCnt;
    private IGraphicsControl _grphControl;
    private bool _eventsAttached;

    public bool SwitchOn
    {
      get => this._isSwitchOn;
      set => this._isSwitchOn = value;
    }

    /// <summary>
    /// Neither attaches events nor sets a graphics control, so members that scan the scene, such as
    /// OptimizeLayer, need the other constructor.
    /// </summary>
    public ZOrderManager(bool supportLayers)
    {
      this._layerSupport = supportLayers;
      this.Init();
    }

    public ZOrderManager(IGraphicsControl GraphicsControl, bool supportLayers)
    {
      this._layerSupport = supportLayers;
      this._grphControl = GraphicsControl;
      this._eventsAttached = false;
      this.AttachEvents();
      this.Init();
    }

    private void Init()
    {
      this._min = new Dictionary<int, int>();
      this._max = new Dictionary<int, int>();
      for (int layer = 0; layer < ZOrderManager.LAYERS_COUNT; ++layer)
      {
        // Both bounds start at offset 20000, so the first next slot is 20001 and the first
        // previous slot is 19999.
        this._min.Add(layer, 20000);
        this._max.Add(layer, 20000);
      }
      this._gridCnt = this._bckCnt = 0;
      this._isSwitchOn = true;
    }

    public void Dispose() => this.DetachEvents();

    /// <summary>
    /// The _eventsAttached flag makes repeated calls register the handler only once.
    /// </summary>
    public void AttachEvents()
    {
      if (this._eventsAttached)
        return;
      Singleton<EventProvider>.Instance.RegisterBefore(NamedEvents.CONTAINEROBJECTADDED, new EPCancelableEventHandler(this.OnAdded));
      this._eventsAttached = true;
    }

    public void DetachEvents()
    {
      if (!this._eventsAttached)
        return;
      Singleton<EventProvider>.Instance.DeRegisterBefore(NamedEvents.CONTAINEROBJECTADDED, new EPCancelableEventHandler(this.OnAdded));
      this._eventsAttached = false;
    }

    /// <summary>
    /// Returns false for null, or when the layer is still full after OptimizeLayer.
    /// </summary>
    public bool SetZOrder(BaseTransform2DLayerRenderable rndr) => rndr != null && this.SetZOrderScene(rndr);

    /// <summary>
    /// Keeps the offset held in the low five digits and rebases it onto the renderable's current
    /// layer; for example, 15620005 with Layer 5 becomes 15400000 + 20005 = 15420005. This works in
    /// both modes because 500000 is a multiple of 100000.
    /// </summary>
    public void UpdateZOrder(BaseTransform2DLayerRenderable rndr)
    {
      int priorityInStep = rndr.RenderPriority % 100000;
      int priority = ZOrderManager.DEFAULT_LAYER_PRIORITY - rndr.Layer * 100000 + priorityInStep;
      this.SetRenderPriority(rndr, priority);
    }

    /// <summary>
    /// Copies priorities as they are, bypassing SetRenderPriority, so children are not renumbered.
    /// It recurses pairwise by index only when the child counts match, and skips pairs that differ
    /// in type or are not layer renderables.
    /// </summary>
    public void CopyZOrder(
      BaseTransform2DLayerRenderable sourceRndr,
      BaseTransform2DLayerRenderable targetRndr)
    {
      targetRndr.RenderPriority = sourceRndr.RenderPriority;
      if (targetRndr.ChildCount != sourceRndr.ChildCount)
        return;
      List<IRenderable> sourceChildren = new List<IRenderable>(sourceRndr.Children);
      List<IRenderable> targetChildren = new List<IRenderable>(targetRndr.Children);
      for (int index = 0; index < sourceChildren.Count; ++index)
      {
        BaseTransform2DLayerRenderable sourceChild = sourceChildren[index] as BaseTransform2DLayerRenderable;
        BaseTransform2DLayerRenderable targetChild = targetChildren[index] as BaseTransform2DLayerRenderable;
        if (sourceChild != null && targetChild != null && sourceChild.GetType() == targetChild.GetType())
          this.CopyZOrder(sourceChild, targetChild);
      }
    }

    public void OptimizeLayer(int layer) => this.OptimizeLayer(layer, (BaseTransform2DLayerRenderable) null, (BaseTransform2DLayerRenderable) null);

    /// <summary>
    /// Renumbers the layer's scene children into consecutive priorities in their current order,
    /// starting at 20% of the unused band so room remains on both sides; for example, 500 items
    /// leave 99500 free slots, giving a start offset of 19900. If thisBrndr is given, it is taken
    /// out of its place and put directly before nextBrndr. Items that would go past offset 99999
    /// keep their old values.
    /// </summary>
    public void OptimizeLayer(
      int layer,
      BaseTransform2DLayerRenderable thisBrndr,
      BaseTransform2DLayerRenderable nextBrndr)
    {
      SortedList<int, BaseTransform2DLayerRenderable> srndrs = new SortedList<int, BaseTransform2DLayerRenderable>();
      this.SortRenderables(this._grphControl.Scene, layer, srndrs);
      float startRatio = 0.2f;
      int freeCount = 100000 - srndrs.Count;
      int freeSlots = freeCount >= 0 ? freeCount : 0;
      int startPriority = this.GetPriorityInLayer(layer, (int) ((double) startRatio * (double) freeSlots));
      int currentPriority = startPriority;
      int maxPriority = this.GetPriorityInLayer(layer, 99999);
      foreach (BaseTransform2DLayerRenderable transformLayerRenderable in srndrs.Values)
      {
        if (transformLayerRenderable != thisBrndr)
        {
          if (transformLayerRenderable == nextBrndr && currentPriority <= maxPriority)
            this.SetRenderPriority(thisBrndr, currentPriority++);
          if (currentPriority <= maxPriority)
            this.SetRenderPriority(transformLayerRenderable, currentPriority++);
        }
      }
      // An empty layer leaves the bounds untouched.
      if (srndrs.Values.Count <= 0)
        return;
      this._min[layer] = startPriority - (ZOrderManager.DEFAULT_LAYER_PRIORITY - layer * 100000);
      // The loop leaves currentPriority one past the last value assigned, hence the decrement;
      // both bounds are stored as offsets.
      this._max[layer] = (currentPriority = currentPriority - 1) - (ZOrderManager.DEFAULT_LAYER_PRIORITY - layer * 100000);
    }

    /// <summary>
    /// Keys entries by RenderPriority; sourceArea must be an IParentOf&lt;IRenderable&gt;, or the
    /// cast throws.
    /// </summary>
    private void SortRenderables(
      IRenderable sourceArea,
      int layer,
      SortedList<int, BaseTransform2DLayerRenderable> srndrs)
    {
      int duplicateKey = ZOrderManager.UNREAL_MAX_PRIORITY;
      foreach (IRenderable child in ((IParentOf<IRenderable>) sourceArea).Children)
      {
        if (child is BaseTransform2DLayerRenderable layerRenderable && layerRenderable.Layer == layer)
        {
          if (!srndrs.ContainsKey(layerRenderable.RenderPriority))
            srndrs.Add(layerRenderable.RenderPriority, layerRenderable);
          else
            srndrs.Add(duplicateKey++, layerRenderable);
        }
      }
    }

    /// <summary>
    /// Does nothing when the item is already at or above the layer's top offset. If no next slot
    /// remains, the item is parked at offset 100000, above every other member, and OptimizeLayer
    /// then renumbers the layer with the item last.
    /// </summary>
    public void SendToFront(ZOrderItem zitem)
    {
      if (this.GetRenderPriority(zitem.Item) >= this.GetPriorityInLayer(zitem.Item.Layer, this._max[zitem.Item.Layer]))
        return;
      int nextPriorityInLayer = this.GetNextPriorityInLayer(zitem.Item.Layer);
      if (nextPriorityInLayer < 0)
      {
        this.SetRenderPriority(zitem.Item, this.GetPriorityInLayer(zitem.Item.Layer, 100000));
        this.OptimizeLayer(zitem.Item.Layer);
      }
      else
        this.SetRenderPriority(zitem.Item, nextPriorityInLayer);
    }

    /// <summary>
    /// Mirrors SendToFront: offset -1 parks the item below every other member before the layer is
    /// renumbered.
    /// </summary>
    public void SendToBack(ZOrderItem zitem)
    {
      if (this.GetRenderPriority(zitem.Item) <= this.GetPriorityInLayer(zitem.Item.Layer, this._min[zitem.Item.Layer]))
        return;
      int priorityInLayer = this.GetPrevPriorityInLayer(zitem.Item.Layer);
      if (priorityInLayer < 0)
      {
        this.SetRenderPriority(zitem.Item, this.GetPriorityInLayer(zitem.Item.Layer, -1));
        this.OptimizeLayer(zitem.Item.Layer);
      }
      else
        this.SetRenderPriority(zitem.Item, priorityInLayer);
    }

    /// <summary>
    /// Swaps priorities with the neighbour just above; the neighbours are expected to come from
    /// FindPrevNextRndrsInScene.
    /// </summary>
    public void SendForward(ZOrderItem zitem)
    {
      if (zitem.Next == null)
        return;
      int renderPriority = zitem.Item.RenderPriority;
      this.SetRenderPriority(zitem.Item, zitem.Next.RenderPriority);
      this.SetRenderPriority(zitem.Next, renderPriority);
    }

    public void SendBackward(ZOrderItem zitem)
    {
      if (zitem.Previous == null)
        return;
      int renderPriority = zitem.Item.RenderPriority;
      this.SetRenderPriority(zitem.Item, zitem.Previous.RenderPriority);
      this.SetRenderPriority(zitem.Previous, renderPriority);
    }

    /// <summary>
    /// Finds the same-layer scene children with the nearest priority above and below thisRndr,
    /// within 200000 either way. Equal priorities, thisRndr's own included, are skipped. Both out
    /// values stay null when nothing qualifies.
    /// </summary>
    public void FindPrevNextRndrsInScene(
      out BaseTransform2DLayerRenderable prevRndr,
      BaseTransform2DLayerRenderable thisRndr,
      out BaseTransform2DLayerRenderable nextRndr)
    {
      prevRndr = nextRndr = (BaseTransform2DLayerRenderable) null;
      if (thisRndr == null)
        return;
      int prevDistance = -200000;
      int nextDistance = ZOrderManager.BACKGROUND_PRIORITY;
      foreach (IRenderable child in ((IParentOf<IRenderable>) this._grphControl.Scene).Children)
      {
        if (child is BaseTransform2DLayerRenderable layerRenderable && layerRenderable.Layer == thisRndr.Layer)
        {
          int distance;
          if ((distance = layerRenderable.RenderPriority - thisRndr.RenderPriority) > 0 && distance < nextDistance)
          {
            nextRndr = layerRenderable;
            nextDistance = distance;
          }
          if (distance < 0 && distance > prevDistance)
          {
            prevRndr = layerRenderable;
            prevDistance = distance;
          }
        }
        if (nextDistance == 1 && prevDistance == 1)
          break;
      }
    }

    /// <summary>
    /// Previous and Next must both be non-null. With a gap, for example 100 and 105, the item takes
    /// 104; when the two are adjacent, the layer is renumbered with the item placed before Next.
    /// </summary>
    public void InsertBetween(ZOrderItem zitem)
    {
      if (zitem.Next.RenderPriority - zitem.Previous.RenderPriority > 1)
        this.SetRenderPriority(zitem.Item, zitem.Next.RenderPriority - 1);
      else
        this.OptimizeLayer(zitem.Item.Layer, zitem.Item, zitem.Next);
    }

    public bool CheckZOrder(BaseTransform2DLayerRenderable rndr)
    {
      // Recovers the layer from the band; for example, 15620000 gives (16000000 - 15620000) /
      // 100000 = 3.
      int layer = (16000000 - rndr.RenderPriority) / 100000;
      return layer <= ZOrderManager.LAYER_MAX && layer >= 0 && layer == rndr.Layer;
    }

    /// <summary>
    /// Only widens each layer's bounds to cover offsets already present in the scene and never
    /// narrows them; renderables outside layers 0 to 149 are ignored.
    /// </summary>
    public void SynchronizeMinMaxSceneValues()
    {
      foreach (IRenderable child in ((IParentOf<IRenderable>) this._grphControl.Scene).Children)
      {
        if (child is BaseTransform2DLayerRenderable layerRenderable)
        {
          int layer = layerRenderable.Layer;
          int priorityInStep = layerRenderable.RenderPriority % 100000;
          if (layer >= 0 && layer <= ZOrderManager.LAYER_MAX)
          {
            if (priorityInStep < this._min[layer])
              this._min[layer] = priorityInStep;
            if (priorityInStep > this._max[layer])
              this._max[layer] = priorityInStep;
          }
        }
      }
    }

    /// <summary>
    /// Runs before an object is added to the scene or to the environment objects, and looks only at
    /// the first data item.
    /// </summary>
    private void OnAdded(object sender, EPCancelEventArg E)
    {
      if (!this._isSwitchOn || sender != this._grphControl.Scene && sender != this._grphControl.EnvironmentObjects || ((object[]) E.Data).Length == 0 || !(((object[]) E.Data)[0] is BaseTransform2DLayerRenderable dataItem))
        return;
      if (sender == this._grphControl.Scene && !this.SetZOrderScene(dataItem))
      {
        FlexMessageBox.Error("Commands", "ExceededObjectsInLayer");
        E.Cancel = true;
      }
      if (sender != this._grphControl.EnvironmentObjects)
        return;
      // Grids share one counter and get 100001, 100002 and so on; once the counter reaches 100000
      // it resets to 0, so the next priority is 100000.
      if (dataItem is R2DGlobalGrid || dataItem is R2DLocalRotateGrid || dataItem is R2DLocalShrinkGrid)
      {
        int gridCount;
        this._gridCnt = gridCount = this._gridCnt + 1;
        if (gridCount >= 100000)
          this._gridCnt = 0;
        dataItem.RenderPriority = this._gridCnt + 100000;
      }
      // Backgrounds follow the same scheme, starting from 200000.
      if (!(dataItem is R2DBackground))
        return;
      int backgroundCount;
      this._bckCnt = backgroundCount = this._bckCnt + 1;
      if (backgroundCount >= 100000)
        this._bckCnt = 0;
      dataItem.RenderPriority = this._bckCnt + ZOrderManager.BACKGROUND_PRIORITY;
    }

    /// <summary>
    /// Takes the next free slot; if the band is full, the layer is renumbered once and the slot is
    /// requested again.
    /// </summary>
    private bool SetZOrderScene(BaseTransform2DLayerRenderable rndr)
    {
      int priorityInLayer = this.GetNextPriorityInLayer(rndr.Layer);
      if (priorityInLayer < 0)
      {
        this.OptimizeLayer(rndr.Layer);
        priorityInLayer = this.GetNextPriorityInLayer(rndr.Layer);
      }
      if (priorityInLayer <= 0)
        return false;
      this.SetRenderPriority(rndr, priorityInLayer);
      return true;
    }

    /// <summary>
    /// Advances _max[layer] and returns the absolute priority, or -1 once offset 99999 has been
    /// used. Layers out of range use layer 0's band. For example, layer 2 with _max at 20000
    /// returns 15700000 + 20001.
    /// </summary>
    private int GetNextPriorityInLayer(int layer)
    {
      if (layer < 0 || layer > ZOrderManager.LAYER_MAX)
        layer = 0;
      if (this._max[layer] + 1 >= 100000)
        return -1;
      int nextPriority = this._max[layer] + 1;
      this._max[layer] = nextPriority;
      return nextPriority + ZOrderManager.DEFAULT_LAYER_PRIORITY - layer * 100000;
    }

    /// <summary>
    /// Mirrors GetNextPriorityInLayer for _min, returning -1 once offset 0 has been used.
    /// </summary>
    private int GetPrevPriorityInLayer(int layer)
    {
      if (layer < 0 || layer > ZOrderManager.LAYER_MAX)
        layer = 0;
      if (this._min[layer] - 1 < 0)
        return -1;
      int prevPriority = this._min[layer] - 1;
      this._min[layer] = prevPriority;
      return prevPriority + ZOrderManager.DEFAULT_LAYER_PRIORITY - layer * 100000;
    }

    private int GetPriorityInLayer(int layer, int priority) => ZOrderManager.DEFAULT_LAYER_PRIORITY - layer * 100000 + priority;

    /// <summary>
    /// In library mode, rebuilds a band-relative value from the stored offset so that comparisons
    /// against GetPriorityInLayer still hold.
    /// </summary>
    private int GetRenderPriority(BaseTransform2DLayerRenderable rndr) => !this._layerSupport ? this.GetPriorityInLayer(rndr.Layer, rndr.RenderPriority % 100000) : rndr.RenderPriority;

    /// <summary>
    /// In library mode, 15720001 is stored as 20001 + 500000 = 520001. Children are then renumbered
    /// if the renderable manages them.
    /// </summary>
    private void SetRenderPriority(BaseTransform2DLayerRenderable rndr, int priority)
    {
      int renderPriority = this._layerSupport ? priority : priority % 100000 + 500000;
      rndr.RenderPriority = renderPriority;
      if (!rndr.ManageChildrenZOrder)
        return;
      this.SetZOrderLevel(rndr.Children);
    }

    /// <summary>
    /// Adds one band width, which in layer mode gives the same offset in the band of the next lower
    /// layer number.
    /// </summary>
    public void SetRenderPriorityHigherThenReference(
      BaseTransform2DLayerRenderable renderableToSet,
      BaseTransform2DLayerRenderable referenceRenderable)
    {
      renderableToSet.RenderPriority = referenceRenderable.RenderPriority + 100000;
    }

    /// <summary>
    /// Numbers each nesting level 1000, 1010, 1020 and so on in enumeration order, restarting at
    /// 1000 for every level; non-layer children are skipped without using up a value.
    /// </summary>
    private void SetZOrderLevel(IEnumerable<IRenderable> levelRndrs)
    {
      int levelPriority = 1000;
      foreach (IRenderable levelRndr in levelRndrs)
      {
        if (levelRndr is BaseTransform2DLayerRenderable layerRenderable)
        {
          layerRenderable.RenderPriority = levelPriority;
          if (layerRenderable.ManageChildrenZOrder)
            this.SetZOrderLevel(layerRenderable.Children);
          levelPriority += 10;
        }
      }
    }
  }
}
