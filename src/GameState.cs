/*
 * Outcome of play. Playing is the zero default, and the other outcomes are Win and Lose.
 */
namespace Mivitec
{
	public enum GameState
	{
		Playing,
		Win,
		Lose
	}
}
