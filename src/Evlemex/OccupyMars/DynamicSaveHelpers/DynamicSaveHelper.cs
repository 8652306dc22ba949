/*
 * Reads and writes tagged values in one ES2 file, loading the whole file into memory on first use
 * and serving later reads from that cached data.
 */
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.DynamicSaveHelpers
{
	public class DynamicSaveHelper : ISaveHelper
	{
		String file;
		ES2Data _data;

		ES2Data Data
		{
			get
			{
				if (_data == null)
					_data = ES2.LoadAll(file);
				return _data;
			}
		}

		public DynamicSaveHelper(String file)
		{
			this.file = file ?? throw new ArgumentNullException(nameof(file));
		}

		public bool Exists(String tag)
		{
			return Data.TagExists(tag);
		}

		public T Load<T>(String tag)
		{
			return Data.Load<T>(tag);
		}

		public T[] LoadArray<T>(String tag)
		{
			return Data.LoadArray<T>(tag);
		}

		public void Save<T>(String tag, T value)
		{
			// The cache is updated as well as the file, so later reads see the value without
			// reloading.
			Data.Add(tag, value);
			ES2.Save(value, file + "?tag=" + tag);
		}

		public T LoadIfExistsOrDefault<T>(String tag, T defaultValue)
		{
			if (Exists(tag)) return Load<T>(tag);
			else return defaultValue;
		}
	}
}
