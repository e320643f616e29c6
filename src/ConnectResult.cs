/*
 * Three independent booleans for chain, choose and listen. A default struct has all three set to
 * false.
 */
namespace Mivitec
{
	public struct ConnectResult
	{
		public bool chain;

		public bool choose;

		public bool listen;
	}
}
