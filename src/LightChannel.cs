/*
 * Names the red, green and blue colour channels, numbered 0 to 2.
 */
namespace Mivitec
{
	public enum LightChannel
	{
		Red,
		Green,
		Blue
	}
}
