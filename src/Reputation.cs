/*
 * Reputation levels, numbered so that Bad < Decent < Good, with None as zero.
 */
namespace Mivitec
{
	public enum Reputation
	{
		None,
		Bad,
		Decent,
		Good
	}
}
