/*
 * Bit flags for connector shapes. Powers of two let several shapes combine in one value, and None
 * is zero.
 */
using System;

namespace Mivitec
{
	[Flags]
	public enum ConnectorType
	{
		None = 0,
		Circle = 1,
		Triangle = 2,
		Square = 4,
		Diamond = 8,
		Spiral = 16,
		Dog = 32
	}
}
