/*
 * Converts a hex string into bytes, two characters per byte.
 */
using System;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Extensions
{
public static class StringExtensions
{
	public static byte[] ToBytesFromHex(this string value)
	{
		int len = value.Length;

		if (len % 2 != 0) throw new ArgumentException(
			"String hex value must have an even number of characters.");

		byte[] retVal = new byte[len / 2];

		// Example: "0aFF" gives bytes 10 and 255, and a non-hex pair makes Convert.ToByte throw.
		for (int i = 0; i < len; i += 2)
		  retVal[i / 2] = Convert.ToByte(value.Substring(i, 2), 16);

		return retVal;
	}

}
}
