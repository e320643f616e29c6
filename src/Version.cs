/*
 * Compile-time string constants for the version number, title and subtitle. Because they are
 * const, callers get the values copied in when they compile.
 */
using System;

namespace Mivitec
{
	public static class Version
	{
		public const string kNumber = "1";

		public const string kTitle = "???";

		public const string kSubtitle = "???";
	}
}
