/*
 * XORs each character with the repeating key, cycling by index modulo key length; applying Go
 * twice restores the input.
 */
using System.Text;

namespace Mivitec
{
	public static class XtremeOR
	{
		const string key = "wow this is a nice key";
		static readonly int keyLength = key.Length;

		public static string Go(string input)
		{
			var builder = new StringBuilder(input.Length);
			for (int i = 0; i < input.Length; ++i)
				builder.Append((char)(input[i] ^ key[i % keyLength]));
			return builder.ToString();
		}
	}
}
