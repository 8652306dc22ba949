using System.Collections.Generic;

namespace Statistics
{
	/// <summary>
	/// A value kind of DictionaryLists: search finds the record a new value merges into (or -1),
	/// add merges a value into this record. An interface, so each value class's own methods run.
	/// </summary>
	public interface DictionaryListsType
	{
		void add(DictionaryListsType toAdd);

		int search<T>(string name, List<string> keys, List<T> values) where T : DictionaryListsType;
	}
}
