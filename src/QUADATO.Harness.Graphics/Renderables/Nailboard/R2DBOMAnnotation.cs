/*
 * Implements an annotation for a bill of materials that keeps a list of accessory entries and
 * shows each one as a child R2DAccessoryAnnotation. Most style setters first update this
 * annotation and then copy the same value onto every child, either by reflection or by flagging
 * the children for a geometry update. Create works out the longest entry text and the longest
 * quantity string, rebuilds the base, and then reconciles the children against the entry list.
 * Matching a child to an entry depends on value equality, so the Equals and GetHashCode overrides
 * of BOMAccessoryRenderableEntry drive that reconciliation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Uvp;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using TextStringComparer = QUADATO.Harness.Common.StringComparer.StringComparer;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard;

[Serializable]
[SerializedClass(Id = "r2_bannotation")]
public class R2DBOMAnnotation : R2DAnnotation
{
    /// <summary>
    /// Reconciliation reads this list. Each entry that no existing child matches gets a new child.
    /// </summary>
    [Serialized(Id = "acclst")] private BOMAccessoryRenderableEntryList _accessories = new();
    [Serialized(Id = "drawacc")] protected bool _drawAccessories;
    [Serialized(Id = "gridt")] private AnnotationGridType _gridType;
    /// <summary>
    /// While this is false, accessory children take the annotation's own _frameType. The
    /// AccessoryFrameType setter sets it to true, and Initialize resets it to false.
    /// </summary>
    [Serialized(Id = "afrmset")] protected bool _accessoryFrameTypeSet;
    [Serialized(Id = "afrm")] protected AnnotationFrameType _accessoryFrameType;
    [Serialized(Id = "accFrmVis")] private bool _accessoryFrameVisible;
    /// <summary>
    /// These quantity style fields are passed into the constructor of each new child, and their
    /// setters also copy the values to the children that already exist.
    /// </summary>
    [Serialized(Id = "quanFont")] protected FlexFont _quantityFont = FlexFont.Default;
    [Serialized(Id = "quanCol")] protected FlexColor _quantityColor = FlexColor.Black;
    [Serialized(Id = "quanPos")] protected AnnotationQuantityPosition _quantityPosition;
    [Serialized(Id = "quanRot")] protected float _quantityRotation;

    [UvcProperty("uvcText")]
    [Editable(Editor = "QUADATO.Harness.AppCore.PropGrid.PropEditors.MultiTextEditor", Name = "pgnText", Description = "pgdText", Category = "pgcGeneral")]
    public override string TextUI
    {
        get { return base.TextUI; }
        set { base.TextUI = value; }
    }

    public override FlexColor Color
    {
        get { return base.Color; }
        set
        {
            base.Color = value;
            // PropagateProperty sets the property of the same name on every child and skips any
            // child type that has no such property.
            PropagateProperty("Color", value);
        }
    }

    public override FlexFont TextFont
    {
        get { return base.TextFont; }
        set
        {
            base.TextFont = value;
            PropagateProperty("TextFont", value);
        }
    }

    public override FlexColor TextColor
    {
        get { return base.TextColor; }
        set
        {
            base.TextColor = value;
            PropagateProperty("TextColor", value);
        }
    }

    public override Point3List ControlPoints
    {
        get => base.ControlPoints;
        set
        {
            // Changing the points moves only this annotation, so each child is then forced to
            // rebuild its geometry.
            base.ControlPoints = value;

            foreach (var accessoryRndr in AccessoryRenderables)
            {
                accessoryRndr.ForceUpdate(RenderableUpdateType.Geometry);
            }
        }
    }

    public bool AccessoryFrameVisible
    {
        // The value is read from the first child, not from _accessoryFrameVisible. With no
        // children it returns false, even when the field is true.
        get => AccessoryRenderables.FirstOrDefault()?.FrameSettings?.FrameVisible ?? false;
        set
        {
            _accessoryFrameVisible = value;
            foreach (var accessoryRndr in AccessoryRenderables.ToArray())
            {
                // The settings are read, changed and then assigned back through the child's
                // setter, so the child receives the new frame visibility.
                var frameSettings = accessoryRndr.FrameSettings;
                frameSettings.FrameVisible = _accessoryFrameVisible;
                accessoryRndr.FrameSettings = frameSettings;
            }

            _TryUpdate(RenderableUpdateType.Geometry);
        }
    }

    public override AnnotationConfiguration FrameSettings
    {
        get { return base.FrameSettings; }
        set
        {
            base.FrameSettings = value;

            foreach (var accessoryRndr in AccessoryRenderables)
            {
                // The Geometry flag is ORed in, so any flags already pending on the child are
                // kept.
                accessoryRndr._needUpdate |= RenderableUpdateType.Geometry;
                _TryUpdateChild(accessoryRndr);
            }
        }
    }

    public override ValueHolder TextRotation_VH
    {
        get => base.TextRotation_VH;
        set
        {
            base.TextRotation_VH = value;
            PropagateProperty("TextRotation_VH", value);
        }
    }

    public AnnotationFrameType AccessoryFrameType
    {
        // Until the setter has run, this falls back to the main frame type.
        get => _accessoryFrameTypeSet ? _accessoryFrameType : _frameType;
        set
        {
            _accessoryFrameTypeSet = true;
            _accessoryFrameType = value;
            foreach (R2DAccessoryAnnotation accessoryRndr in AccessoryRenderables)
            {
                var frameSettings = accessoryRndr.FrameSettings;
                frameSettings.FrameType = _accessoryFrameType;
                accessoryRndr.FrameSettings = frameSettings;
            }
        }
    }

    public override ValueHolder Width_VH
    {
        get => base.Width_VH;
        set
        {
            base.Width_VH = value;
            PropagateProperty("Width_VH", value);
        }
    }

    public AnnotationQuantityPosition QuantityPosition
    {
        get => _quantityPosition;
        set
        {
            _quantityPosition = value;
            PropagateProperty("QuantityPosition", value);
        }
    }

    /// <summary>
    /// Setting this only pushes visibility to the children that already exist. Children are created
    /// or removed when Create next calls CreateAndDeleteAccessoryRenderables.
    /// </summary>
    public bool DrawAccessories
    {
        get => _drawAccessories;
        set
        {
            _drawAccessories = value;
            PropagateProperty("Visible", value);
            _TryUpdate(RenderableUpdateType.Geometry);
        }
    }

    public AnnotationGridType GridType
    {
        get => _gridType;
        set
        {
            _gridType = value;
            _TryUpdate(RenderableUpdateType.Geometry);
            foreach (R2DAccessoryAnnotation accessoryRndr in AccessoryRenderables)
            {
                accessoryRndr._needUpdate |= RenderableUpdateType.Geometry;
                _TryUpdateChild(accessoryRndr);
            }
        }
    }

    public override bool Visible
    {
        get => base.Visible;
        set
        {
            base.Visible = value;
            PropagateProperty("Visible", value);
        }
    }

    public FlexFont QuantityTextFont
    {
        get
        {
            // With no children, this getter returns FlexFont.Default and the QuantityTextColor
            // getter returns FlexColor.Invalid. In both cases the stored _quantityFont and
            // _quantityColor are not read.
            var accessoryRndr = AccessoryRenderables.FirstOrDefault();
            return accessoryRndr?.QuantityTextFont ?? FlexFont.Default;
        }
        set
        {
            _quantityFont = value;
            PropagateProperty("QuantityTextFont", value);
        }
    }

    public FlexColor QuantityTextColor
    {
        get
        {
            var accessoryRndr = AccessoryRenderables.FirstOrDefault();
            return accessoryRndr?.QuantityTextColor ?? FlexColor.Invalid;
        }
        set
        {
            _quantityColor = value;
            PropagateProperty("QuantityTextColor", value);
        }
    }

    public ValueHolder QuantityTextRotation_VH
    {
        get => new(_quantityRotation);
        set
        {
            // The value is narrowed to float. The getter wraps the stored float in a new
            // ValueHolder on every call.
            _quantityRotation = (float) value.NumVal;
            PropagateProperty("QuantityTextRotation_VH", value);
        }
    }

    /// <summary>
    /// This query is evaluated lazily, so it reflects Children at the moment it is enumerated.
    /// </summary>
    public IEnumerable<R2DAccessoryAnnotation> AccessoryRenderables => Children.OfType<R2DAccessoryAnnotation>();
    public BOMAccessoryRenderableEntryList Accessories
    {
        get => _accessories;
        set => _accessories = value;
    }

    public R2DBOMAnnotation()
    {
        Initialize();
        _frameType = AnnotationFrameType.Rectangle;
        _accessoryFrameType = AnnotationFrameType.Rectangle;
        _accessoryFrameVisible = true;
    }

    /// <summary>
    /// The base constructor receives text twice. The entries are assigned before Initialize runs.
    /// </summary>
    public R2DBOMAnnotation(Point3 markPosition, Point3 textPosition, float rotation, string text, FlexFont font, FlexColor textColor, float width, bool register, AnnotationFrameType frameType, AnnotationEndType endType, BOMAccessoryRenderableEntryList entries)
        : base(markPosition, textPosition, rotation, text, text, font, textColor, frameType, true, endType, width, register)
    {
        Accessories = entries;
        Initialize();
        _accessoryFrameVisible = true;
    }

    private void Initialize()
    {
        _accessoryFrameTypeSet = false;
    }

    /// <summary>
    /// Reconciles the child renderables with Accessories. When redrawAll is true, every child is
    /// discarded and a new one is built for each entry.
    /// </summary>
    public void CreateAndDeleteAccessoryRenderables(bool redrawAll = false)
    {
        if (_drawAccessories)
        {
            // The removal step works on a copy, so Accessories itself is never changed.
            List<BOMAccessoryRenderableEntry> accessories = Accessories.Clone();
            // The child count is taken before removal so the code can later tell whether any child
            // was dropped.
            int accCount = AccessoryRenderables.Count();
            foreach (R2DAccessoryAnnotation accessoryRndr in AccessoryRenderables.ToList())
            {
                // Remove consumes one equal entry per child. For example, with entries {A, B} and
                // children {A, C}, A is matched and taken from the copy, C is removed and
                // disposed, and {B} remains to be created.
                if (redrawAll || !accessories.Remove(accessoryRndr.AccessoryEntry))
                {
                    Remove(accessoryRndr);
                    accessoryRndr.Dispose();
                }
            }

            // If children are being added or were removed, every child that remains is set to
            // Geometry. Here the pending flags are replaced, not ORed.
            if (accessories.Any() || accCount != AccessoryRenderables.Count())
            {
                // Needs update
                foreach (R2DAccessoryAnnotation accessoryRndr in AccessoryRenderables)
                {
                    accessoryRndr._needUpdate = RenderableUpdateType.Geometry;
                    _TryUpdateChild(accessoryRndr);
                }
            }

            foreach (BOMAccessoryRenderableEntry npEntry in accessories)
            {
                AnnotationFrameType frameType = _accessoryFrameTypeSet ? _accessoryFrameType : _frameType;
                // Each new child starts at Point3.Zero with the current text, frame, quantity
                // style and longest strings. It is visible only when DrawAccessories and this
                // annotation's Visible are both true.
                R2DAccessoryAnnotation accRndr = new(Point3.Zero, Point3.Zero, _trot, _tfont, _textColor,
                    true, frameType, _endType, _quantityPosition, _quantityRotation, _quantityColor, _quantityFont,
                    _accessoryFrameVisible, npEntry, _Width, LPattern.Plain, _Color, _longestString, _longestQuantString)
                {
                    Visible = _drawAccessories && Visible
                };
                Add(accRndr);
            }
        }
        else
        {
            // With drawing turned off, every child is removed and then disposed.
            List<R2DAccessoryAnnotation> accessoryRndrs = AccessoryRenderables.ToList();
            Remove(accessoryRndrs);
            accessoryRndrs.ForEach(rndr =>
            {
                rndr.Dispose();
            });
        }
    }

    public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
    {
        // Converts the world location into local space. For example, with WLocation (10,0),
        // translation (4,0) and Scale.X 2, the result is (3,0).
        Point3 modifyLocation = (WLocation - Position.Translation) / Scale.X;
        base.ModifyPoint(RGrip, modifyLocation);
        foreach (R2DAccessoryAnnotation accessoryRndr in AccessoryRenderables)
        {
            accessoryRndr.ForceUpdate(RenderableUpdateType.Geometry);
        }
    }

    private void PropagateProperty(string propName, object value)
    {
        if (string.IsNullOrWhiteSpace(propName)
            || AccessoryRenderables == null)
        {
            return;
        }

        foreach (R2DAccessoryAnnotation accessoryRndr in AccessoryRenderables)
        {
            // The property is looked up by name on each child's runtime type.
            PropertyInfo pInfo = accessoryRndr.GetType().GetProperty(propName);
            if (pInfo != null)
            {
                pInfo.SetValue(accessoryRndr, value);
            }
        }
    }

    protected override void Create()
    {
        //Calculate longest content for calculation of text position
        string longestText = Accessories
            .OrderByDescending(acc => acc.Text.Length)
            .FirstOrDefault()?.Text ?? Text ?? " ";

        // A quantity of -1 ranks as length 0, but the winning entry is still printed with
        // ToString. For example, the quantities 5, 120 and -1 give "120". An empty list gives
        // string.Empty.
        string longestQuantity = Accessories
            .OrderByDescending(acc => acc.Quantity == -1 ? 0 : acc.Quantity.ToString().Length)
            .FirstOrDefault()?.Quantity.ToString() ?? string.Empty;

        // The annotation's own Text replaces the winner only when it is strictly longer.
        longestText = Text != null && Text.Length > longestText.Length ? Text : longestText;

        // Only the lengths are compared. On the first run the fields are null, so the result is
        // true. Going from "M6" to "M10" also triggers it.
        var curSizeChanged = _longestString == null || _longestQuantString == null
                                                    || longestText.Length != _longestString.Length ||
                                                    !(longestQuantity.Length == _longestQuantString.Length);

        // The strings are stored before the children are built, because each new child receives
        // _longestString and _longestQuantString.
        _longestString = longestText;
        _longestQuantString = longestQuantity;
        base.Create();
        CreateAndDeleteAccessoryRenderables(curSizeChanged);

    }

    /// <summary>
    /// Points are not moved here. Children get their geometry through
    /// CreateAndDeleteAccessoryRenderables and Create.
    /// </summary>
    public override void RepositionPoints()
    {
        //Do nothing, will be done on CreateAndDeleteAccessoryRenderables or Create()
    }
}


/// <summary>
/// An entry with value equality over its ID, library key, text and quantity. This is what lets
/// List.Remove match a child's entry to an equal copy.
/// </summary>
[SerializedClass(Id = "bomaccrndrentry")]
public class BOMAccessoryRenderableEntry : ICloneable
{
    [Serialized(Id = "idw")] private string _iDW;
    [Serialized(Id = "libkey")] private string _libKey ;
    [Serialized(Id = "text")] private string _text;
    [Serialized(Id = "quant")] private int _quantity;

    public string IDw
    {
        get => _iDW;
        set => _iDW = value;
    }

    public string LibKey
    {
        get => _libKey;
        set => _libKey = value;
    }

    public string Text
    {
        get => _text;
        set => _text = value;
    }

    public int Quantity
    {
        get => _quantity;
        set => _quantity = value;
    }

    public BOMAccessoryRenderableEntry()
    {
    }

    public BOMAccessoryRenderableEntry(string iDw, string libKey, string text, int quantity)
    {
        _iDW = iDw;
        _text = text;
        _libKey = libKey;
        _quantity = quantity;
    }

    public object Clone()
    {
        return new BOMAccessoryRenderableEntry(_iDW, _libKey, _text, _quantity);
    }

    private bool Equals(BOMAccessoryRenderableEntry other)
    {
        return _iDW == other._iDW && _libKey == other._libKey && _text == other._text && _quantity == other._quantity;
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj))
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        if (obj.GetType() != this.GetType())
        {
            return false;
        }

        return Equals((BOMAccessoryRenderableEntry) obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Combines the four fields in the same way Equals compares them, with 397 as the
            // multiplier and 0 used for null strings.
            var hashCode = (_iDW != null ? _iDW.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (_libKey != null ? _libKey.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (_text != null ? _text.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ _quantity;
            return hashCode;
        }
    }

    public override string ToString()
    {
        return $"{Text} {Quantity}×, {this.GetTypeName()}";
    }
}

[Serializable]
[SerializedClass(Id = "bomaccrndrentry_list")]
public class BOMAccessoryRenderableEntryList : List<BOMAccessoryRenderableEntry>
{
    public BOMAccessoryRenderableEntryList()
    {

    }

    /// <summary>
    /// Sorts in place by Text using the comparer from TextNumberComparer_Default.
    /// </summary>
    public void SortEntries()
    {
        IComparer<string> cmp = TextStringComparer.TextNumberComparer_Default();
        Sort((item1, item2) => cmp.Compare(item1.Text, item2.Text));
    }

    /// <summary>
    /// Copy of the list with copies of its entries.
    /// </summary>
    public BOMAccessoryRenderableEntryList Clone()
    {
        BOMAccessoryRenderableEntryList outList = new();
        outList.AddRange(this.Select(entry => (BOMAccessoryRenderableEntry) entry.Clone()));
        return outList;
    }

    /// <summary>
    /// Copies the references into a new list, so the entries themselves are shared, not cloned.
    /// </summary>
    public static BOMAccessoryRenderableEntryList CastTo(List<BOMAccessoryRenderableEntry> list)
    {
        BOMAccessoryRenderableEntryList outList = new();
        outList.AddRange(list);
        return outList;
    }
}
