using System;

namespace QUADATO.Harness.Graphics.Geometrics
{
	/// <summary>
	/// Definition of class properties.
	/// </summary>
	[Flags]
	public enum StyleContent
	{
		/// <summary>
		/// Default all-null.
		/// </summary>
		None = 0x0,
		/// <summary>
		/// Style property.
		/// </summary>
		Color_Ambient = 0x1,
		/// <summary>
		/// Style property.
		/// </summary>
		Color_Diffuse = 0x2,
		/// <summary>
		/// Style property.
		/// </summary>
		Color_Emissive = 0x4,
		/// <summary>
		/// Style property.
		/// </summary>
		Color_Specular = 0x8,
		/// <summary>
		/// Style property.
		/// </summary>
		Color_Alpha = 0x10,
		/// <summary>
		/// Style property.
		/// </summary>
		Color_Gloss = 0x20,
		/// <summary>
		/// Style property.
		/// </summary>
		Color_Line = 0x40,
		/// <summary>
		/// Style property.
		/// </summary>
		Color_Outline = 0x4040,
		/// <summary>
		/// Style property.
		/// </summary>
		LinePattern = 0x80,
		/// <summary>
		/// Style property.
		/// </summary>
		FillPattern = 0x100,
		/// <summary>
		/// Style property.
		/// </summary>
		Font = 0x200,
		/// <summary>
		/// Style property.
		/// </summary>
		Texture_Env = 0x400,
		/// <summary>
		/// Style property.
		/// </summary>
		Texture_Diff = 0x800,
		/// <summary>
		/// Style property.
		/// </summary>
		Texture_Bump = 0x1000,
		/// <summary>
		/// Style property.
		/// </summary>
		Color_Font = 0x2000,
		/// <summary>
		/// Style property.
		/// </summary>
		Color_Edge = 0x4000,
		/// <summary>
		/// Style property.
		/// </summary>
		Color_Fill = 0x8000,
		/// <summary>
		/// Style property.
		/// </summary>
		EdgePattern = 0x10000,
		/// <summary>
		/// Style property.
		/// </summary>
		Name = 0x20000,
		/// <summary>
		/// Style property.
		/// </summary>
		Color_Mirror = 0x40000
	}
}
