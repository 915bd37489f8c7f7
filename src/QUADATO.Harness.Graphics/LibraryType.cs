/*
 * Library kinds; Null, numbered 0, is the value of an uninitialized field.
 */
namespace QUADATO.Harness.Graphics
{
	public enum LibraryType
	{
		Null, 
		Hoops, 
		Dxf
	}
}
