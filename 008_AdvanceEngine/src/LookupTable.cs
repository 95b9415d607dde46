/*
 * Holds one shared static dictionary mapping string keys to integers.
 */
using System.Collections.Generic;

internal class LookupTable
{
	internal static Dictionary<string, int> Entries;
}
