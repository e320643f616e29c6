/*
 * Bit flags for filters. They start at one, so a zero value matches no named flag.
 */
using System;

namespace Mivitec
{
	[Flags]
	public enum FilterFlags
	{
		NoEffect = 1,
		AnyEffect = 2,
		NewEffect = 4,
		NewSymbol = 8,
		LeastOwnedSymbol = 16
	}
}
