/*
 * Names four cap modes; BOTH's value 3 equals FIRST (1) combined bitwise with SECOND (2).
 */
namespace QUADATO.Harness.Graphics
{
	public enum CAP_MODE
	{
		NONE = 0, FIRST = 1, SECOND = 2, BOTH = 3
	}
}
