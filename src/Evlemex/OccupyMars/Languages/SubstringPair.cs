/*
 * Internal struct keeping two strings, OryginalSubstring and KeyBinded, as a pair.
 */
namespace Evlemex.OccupyMars.Languages
{
	internal struct SubstringPair
	{
		public string OryginalSubstring;
		public string KeyBinded;
    }
}
