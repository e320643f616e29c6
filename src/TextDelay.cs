/*
 * A serializable pair of one character and a float delay.
 */
using System;

namespace Mivitec
{
	[Serializable]
	public struct TextDelay
	{
		public char text;

		public float delay;
	}
}
