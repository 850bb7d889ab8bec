/*
 * Computes a 32-bit FNV-1a hash: each UTF-16 char is XORed in, then multiplied by the prime.
 */
namespace OtherLoader.Common;

/// <summary>
/// Simple hashing utility.
/// </summary>
internal static class Hasher
{
	private const int FnvOffset = -2128831035;
	private const int FnvPrime = 16777619;

	public static int HashStringToInt(string text)
	{
		int hash = FnvOffset;
		// An empty string returns FnvOffset unchanged.
		foreach (char c in text)
		{
			hash ^= c;
			hash *= FnvPrime;
		}
		return hash;
	}
}
