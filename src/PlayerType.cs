/*
 * Player kind. None is the zero default, and the other kinds are PC and NPC.
 */
namespace Mivitec
{
	public enum PlayerType
	{
		None,
		PC,
		NPC
	}
}
