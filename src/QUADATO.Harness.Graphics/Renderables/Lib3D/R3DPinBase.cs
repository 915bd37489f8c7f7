/*
 * Base for pin renderables drawn as one hemisphere on an oriented control point, with scaling
 * disabled. Pin size is exposed as a diameter: it is halved into the inherited radius on write and
 * doubled on read. The Color and Name setters and material changes raise PinColorChanged or
 * PinNameChanged unless RaiseEvents is false. SetColorSpec keeps the first color it gets as
 * DefaultColor, which is restored when the material is cleared.
 */
namespace QUADATO.Harness.Graphics.Renderables.Lib3D;

using System;
using System.Collections.Generic;
using System.Linq;

using Harness.Common;
using Harness.Common.Persistence;
using Harness.Core;
using Harness.Core.Appearance;
using Harness.Core.Attributes;
using Harness.Core.Library;
using Harness.Core.LibEntities;
using Harness.Core.LibEntities.Enums;
using Harness.Core.Props;
using Harness.Graphics.Geometrics.Geometries.Base;
using Harness.Graphics.Renderables.Common;
using Harness.MathLib;
using Harness.MathLib.Styling;

public abstract class R3DPinBase: R3DOrientedControlPoint
{
    [QUADATO.Harness.Common.Persistence.SerializedAttribute("pin_type")]
    protected PinType _pinType;

    public event EventHandler PinColorChanged;

    public event EventHandler PinNameChanged;

    protected override IEnumerable<Geometry> CreateGeometries()
    {
        yield return new HemisphereGeometry() ;
    }

    protected R3DPinBase()
    {
        DisabledActions = RenderableActionType.Scale;
        return;
    }

    protected R3DPinBase(Point3 center, float radius, Vector3 rotation, IRenderableParams param, PinType pinType): base(center, radius, rotation, param)
    {
        DisabledActions = RenderableActionType.Scale;
        _pinType = pinType;
        return;
    }

    /// <summary>
    /// When false, neither pin event fires, because RaiseColorChanged and OnPinNameChanged both
    /// check this flag.
    /// </summary>
    public bool RaiseEvents = true;

    public override ValueHolder Radius_VH
    {
        get
        {
            return base.Radius_VH;
        }
        set
        {
            base.Radius_VH = value;
            return;
        }
    }

    /// <summary>
    ///     Pin's diameter. Unlike the radius, is specified as a pair of floating-point
    ///     number and a corresponding measurement unit.
    /// </summary>
    [Editable(Name = "pgnPin_Size", Description = "pgdPin_Size", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.UNT_LENGTH)]
    public virtual ValueHolder PinSize
    {
        get
        {
            // Works on a clone so the inherited radius holder is left unchanged. For example, a
            // radius of 1.5 gives a size of 3.
            var res = Radius_VH.Clone();
            res.NumVal = res.NumVal * 2;
            new Property(UNIT_CLASS.UNT_LENGTH, res).SetUpStrVal();
            return res;
        }
        set
        {
            // A null size is ignored and the radius keeps its value.
            if (value == null)
            {
                return;
            }

            var cv = value.Clone();
            cv.NumVal = cv.NumVal / 2;
            new Property(UNIT_CLASS.UNT_LENGTH, cv).SetUpStrVal();
            // The halved value goes straight to the base radius, so a size of 4 stores a radius of
            // 2.
            base.Radius_VH = cv;
            return;
        }
    }

    /// <summary>
    ///     Represents pin's color and serves as a proxy for pin's material.
    /// </summary>
    public override FlexColor Color
    {
        get
        {
            return base.Color;
        }
        set
        {
            base.Color = value;
            // The event fires after every assignment, even when the color is unchanged.
            RaiseColorChanged();
            return;
        }
    }

    [QUADATO.Harness.Core.Attributes.EditableAttribute(Name = "pgnName", Description = "pgdName", Category = "pgcGeneral")]
    public override String Name
    {
        get
        {
            return base.Name;
        }
        set
        {
            SetName(value);
            OnPinNameChanged();
            return;
        }
    }

    /// <summary>
    /// Stays Invalid until SetColorSpec first runs. Until then, clearing the material assigns
    /// Invalid as the color.
    /// </summary>
    protected FlexColor DefaultColor = FlexColor.Invalid;

    /// <summary>
    ///     Enumeration indicating the type of the pin. Pins can come in different types
    ///     such as regular, input, output and/or power. Pin type has only indicational
    ///     meaning for 3D wire harness editing.
    /// </summary>
    public PinType PinType
    {
        get
        {
            return _pinType;
        }
        set
        {
            _pinType = value;
            return;
        }
    }

    protected override void OnMaterialChanged()
    {
        base.OnMaterialChanged();
        // The notification is raised before the fallback below. Restoring DefaultColor goes
        // through the Color setter and raises the event a second time.
        RaiseColorChanged();

        if (Material == Guid.Empty)
        {
            Color = DefaultColor;
        }
        return;
    }

    protected void RaiseColorChanged()
    {
        if (RaiseEvents && PinColorChanged != null)
        {
            PinColorChanged(this, new EventArgs());
        }
        return;
    }

    /// <summary>
    /// Every index resolves to key point 0.
    /// </summary>
    public override Point3 GetKeyPointPosition(Int32 index)
    {
        return base.GetKeyPointPosition(0);
    }

    /// <summary>
    ///     Utility function to create a <see cref="T:QUADATO.Harness.Core.LibEntities.PinInfo"/>
    ///     object which encapsulates the basic attributes of a pin.
    /// </summary>
    /// <returns> Pin entity generated from renderable.</returns>
    public virtual PinInfo ToPinInfo()
    {
        // Only ID, name, color and type come from the pin. The three flags are false and the
        // numeric and text fields are zero or empty.
        return new PinInfo(ID, Name, false, false, false, 0f, "", Color, 0f, 0f, PinType);
    }

    /// <summary>
    /// Returns true only when the pin's color or material was actually changed.
    /// </summary>
    public bool SetColorSpec(FlexColor color)
    {
        if (!DefaultColor.IsValid())
        {
            DefaultColor = color;
        }

        var guid = Material;
        // Looks up the current material among the predefined materials by Id first, then asks the
        // library provider.
        var mtr = QUADATO.Harness.Core.Appearance.Material.GetPredefinedMaterials().FirstOrDefault(m => ((AppearanceBase)m).Id == guid) ?? LibrarySystem.Provider.GetMaterial(guid);
        if (mtr == null)
        {
            // With no material found, the color is compared and set directly.
            if (color == Color)
            {
                return false;
            }

            Color = color;
            return true;
        }

        // The material's diffuse already gives this color, so nothing is changed.
        if (mtr.Diffuse.HasValue && (FlexColor)mtr.Diffuse.Value == color)
        {
            return false;
        }

        // The material is cleared before the color is set, so the explicit color replaces the
        // material.
        Material = Guid.Empty;
        Color = color;
        return true;
    }

    protected void OnPinNameChanged()
    {
        if (RaiseEvents && PinNameChanged != null)
        {
            PinNameChanged(this, new EventArgs());
        }
        return;
    }
}
