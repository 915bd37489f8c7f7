/*
 * A pin renderable holding a serialized list of PinInfo entries. Setting its count rebuilds the
 * list and tells listeners through PinCountChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Extensions;
using QUADATO.Harness.Core.LibEntities;
using QUADATO.Harness.Core.LibEntities.Enums;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Core.Serialization;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Graphics.Interfaces;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	[Serializable]
	[SerializedClass("r3_spin")]
	public class R3DSuperPin : R3DPinBase
	{
		[Serialized("pins")]
		protected List<PinInfo> _pins = new List<PinInfo>();


		public R3DSuperPin()
		{ 
		}

		public R3DSuperPin(Point3 center, float radius, Vector3 rotation, IRenderableParams param,
			PinType pinType, int defaultPinCount = 2)
			: base(center, radius, rotation, param, pinType)
		{
			PinCount = defaultPinCount;
		}

		[Editable(Name = "pgnPinCount", Description = "pgdPinCount", Category = "pgcPinProps", ReadOnly = true)]
		public int PinCount
		{
			// Counts only enabled pins, so a list of three with one disabled reports 2.
			get { return _pins.Count(pin => pin.Enabled); }
			set
			{
				// Any other value discards all existing pins and builds that many empty ones; for
				// example, setting 3 on the list above replaces all three.
				if (PinCount == value)
					return;
				var pl = new PinInfoList();
				for (int i = 0; i < value; i++)
					pl.AddEmptyItem();
				_pins = new List<PinInfo>(pl);
				if (_pinType== PinType.Function)
				{
					// Function pins take their name from the designation string, and their
					// designations are then cleared.
					foreach (var pin in _pins)
					{
						pin.Name = pin.ConnectionPointDesignationString;
						pin.ConnectionPointDesignations.Clear();
					}
				}
				_pins.ForEach(p => p.PinType = _pinType);
				Dirty = true;
				PinCountChanged?.Invoke(this, new EventArgs());
			}
		}

        public List<PinInfo> Pins => _pins;

	    /// <summary>
	    /// Replaces the list with a copy and marks the renderable dirty, but does not raise
	    /// PinCountChanged.
	    /// </summary>
	    public void SetPins(IEnumerable<PinInfo> l)
	    {
	        _pins = new List<PinInfo>(l);
	        Dirty = true;
	    }

	    public event EventHandler PinCountChanged;

	    protected override QUADATO.Harness.Graphics.Geometrics.RENDERABLE_TYPE RenderableType
		{
		    get
		    {
                return QUADATO.Harness.Graphics.Geometrics.RENDERABLE_TYPE.r3_spin; 
            }
		}
	}
}
