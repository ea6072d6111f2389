/*
 * Four theme choices. With no explicit values, Light is 0 and therefore the enum's default.
 */
namespace Caldeno
{
	public enum Theme
	{
		Light,
		Dark,
		Enterprise,
		Custom
	}
}
