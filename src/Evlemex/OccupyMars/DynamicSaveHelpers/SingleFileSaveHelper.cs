/*
 * Reads and writes tagged values in one ES2 file with no cache: every call builds a file?tag= path
 * and goes straight to ES2, so each read goes to storage.
 */
using System;

namespace Evlemex.OccupyMars.DynamicSaveHelpers
{
	internal class SingleFileSaveHelper : ISaveHelper
	{
		String file;

		public SingleFileSaveHelper(String file)
		{
			this.file = file ?? throw new ArgumentNullException(nameof(file));
		}

		String TagPath(String tag)
		{
			return file + "?tag=" + tag;
		}

		public bool Exists(String tag)
		{
			return ES2.Exists(TagPath(tag));
		}

		public T Load<T>(String tag)
		{
			return ES2.Load<T>(TagPath(tag));
		}

		public T[] LoadArray<T>(String tag)
		{
			return ES2.LoadArray<T>(TagPath(tag));
		}

		public void Save<T>(String tag, T value)
		{
			ES2.Save(value, TagPath(tag));
		}

		public T LoadIfExistsOrDefault<T>(String tag, T defaultValue)
		{
			if (Exists(tag)) return Load<T>(tag);
			else return defaultValue;
		}
	}
}
