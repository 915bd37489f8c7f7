/*
 * Base for flat text: the string is serialized as txt, position and direction reuse the inherited
 * _origin and _rotation fields, and the width passed to FlatGeometry is 0.
 */
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
	public abstract class TextGeometryBase : FlatGeometry, IAlignedTextGeometry
	{
		[SerializedAttribute("txt")]
		protected string _text;

		public string Text
		{
			get => _text;
			set
			{
				_text = value;
				OnPropertyChanged("Text");
			}
		}

		/// <summary>
		/// This class gives no setter; the value reflects _rotation, which the constructor sets
		/// from its direction argument.
		/// </summary>
		public float TextDirection => _rotation;

		public Point3 TextPosition
		{
			get => _origin;
			set
			{
				_origin = value;
				OnPropertyChanged("TextPosition");
			}
		}

		protected TextGeometryBase() { }

		protected TextGeometryBase(string text, Point3 txtPos, float direction)
			: base(true, txtPos, direction, 0f) => _text = text;
	}
}
