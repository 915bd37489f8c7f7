/*
 * Abstract base for a coordinate-system renderable whose size is the uniform scale of its scene
 * node and whose center is the node's translation. Subclasses supply child renderables through
 * GenerateChildrenGeometry. These are added during SetUpGeometries and rebuilt after a full load,
 * once every existing sub-node is disposed. After deserialization the stored _CScenter and _size
 * are applied to the node, and the size passes through the same clamp as live edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Input;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D {
  [Serializable()]
  public abstract class R3DCoordinateSystemBase : R3DBaseTransformRenderable, IAssemblyMember {

    [Serialized("size")]
    protected ValueHolder _size;

    [Serialized("cscenter")]
    protected Point3 _CScenter;

    [Editable(Name = "pgnSize", Description = "pgdSize", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.UC_LENGTH)]
    public ValueHolder Size_VH {

      get {
        // Reads the scale's x component as a length in the units from settings. Setting narrows
        // NumVal to float and goes through Size, so its clamp applies.
        return new ValueHolder(Size, Settings.GetUnits().Length);
      }

      set {
        Size = (float)value.NumVal;
      }
    }

    public override bool Selectable {
      get {
        return base.Selectable;
      }
      set {
        // Each child must implement ISelectable<IRenderable>, because the cast throws otherwise.
        foreach (IRenderable item in Children) {
          ((ISelectable<IRenderable>)item).Selectable = value;
        }
        base.Selectable = value;
      }
    }

    private float Size {
      get {
        return _SceneNode.Scale.x;
      }
      // Values of zero or below become 0.00001, so Size = -2 yields scale (0.00001, 0.00001,
      // 0.00001) rather than a collapsed or mirrored node. All three axes get the same value,
      // which is why the getter can read x alone.
      set {
        if (value <= 0) {
          value = 0.00001f;
        }
        _SceneNode.Scale = new Vector3(value, value, value);
      }
    }

    protected abstract IEnumerable<IRenderable> GenerateChildrenGeometry();
    public event EventHandler CompositionVisibleChanged;

    protected override void CreateKeyPoints() {
      base.CreateKeyPoints();
      _KeyPoints.Add(Point3.Zero);
    }

    [Editable(Name = "pgnCompos", Description = "pgdCompos", Category = "pgcGeneral")]
    [ForceLoad]
    public bool CompositionVisible {
      get {
        // Always reads true; a set stores nothing and only raises CompositionVisibleChanged.
        return true;
      }
      set {
        CompositionVisibleChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    protected R3DCoordinateSystemBase() {
      InitializeRemovedFields();
    }

    protected R3DCoordinateSystemBase(float size, Point3 centerPoint, IRenderableParams param, bool register = true) : base(param) {
      _SceneNode.Flags |= SceneNodeFlags.BreakSerialization;
      if (register) {
        Register();
      }

      _SceneNode.Translation = centerPoint.ToVector3();

      Size = size;
      InitializeRemovedFields();
    }

    public override bool ShowProperty(string name) {
      if (name == "ColorCMD") {
        return false;
      }
      if (name == "Material") {
        return false;
      }
      return base.ShowProperty(name);
    }

    public override void AfterDeserialize() {
      _Color = FlexColor.Invalid;

      base.AfterDeserialize();

      _SceneNode.Flags |= SceneNodeFlags.BreakSerialization;

      _SceneNode.Translation = (Vector3)_CScenter;

      Size_VH = _size;
    }

    public override void AfterFullLoad() {
      base.AfterFullLoad();

      // Iterates a copy of SubNodes so the loop does not depend on changes the disposals make,
      // then regenerates the children.
      foreach (SceneNode node in Node.SubNodes.ToArray()) {
        node.Dispose();
      }

      AddRange(GenerateChildrenGeometry());
    }

    private void InitializeRemovedFields() {
      this.AddRemovedField("axisfactor", typeof(float));
    }

    protected override IEnumerable<Geometry> CreateGeometries() {
      yield break;
    }

    protected override void SetUpGeometries() {
      base.SetUpGeometries();

      AddRange(GenerateChildrenGeometry());
    }
  }
}
