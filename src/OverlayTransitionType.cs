/*
 * Three overlay transition styles. Splotch, numbered zero, is the default.
 */
namespace Mivitec
{
	public enum OverlayTransitionType
	{
		Splotch,
		Wave,
		Fade
	}
}
