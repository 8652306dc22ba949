/*
 * Keeps a serializable multimap as two parallel lists, where keys[i] names the record in
 * values[i]. AddRecord asks the incoming value's search where it belongs. The Ulong and Float
 * types match on the key alone, so each key holds one running total. The two pair types also match
 * on stringValue or ulongValue, so one key can hold several records, each summing its own count
 * through add.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Statistics
{
	[Serializable]
	public class DictionaryListsUlong : DictionaryListsType
	{
		public ulong value;

		/// <summary>
		/// Casts with as, so the argument must be a DictionaryListsUlong; in the default unchecked
		/// context the ulong sum wraps on overflow.
		/// </summary>
		public virtual void add(DictionaryListsType toAdd)
		{
			value += (toAdd as DictionaryListsUlong).value;
		}

        public virtual int search<T>(string name, List<string> keys, List<T> values) where T : DictionaryListsType
        {
            return keys.IndexOf(name);
        }

		public DictionaryListsUlong(ulong value)
		{
			this.value = value;
		}

		public DictionaryListsUlong()
		{
			value = 0;
		}
	}

	[Serializable]
	public class DictionaryListsFloat : DictionaryListsType
	{
		public float value;

		public virtual void add(DictionaryListsType toAdd)
		{
			value += (toAdd as DictionaryListsFloat).value;
		}

        public virtual int search<T>(string name, List<string> keys, List<T> values) where T : DictionaryListsType
        {
            return keys.IndexOf(name);
        }

        public DictionaryListsFloat(float value)
		{
			this.value = value;
		}

		public DictionaryListsFloat()
		{
			value = 0;
		}
    }

	[Serializable]
	public class DictionaryListsStringUlongPair : DictionaryListsType
	{
		public string stringValue;
		public ulong ulongValue;

		public virtual void add(DictionaryListsType toAdd)
		{
			ulongValue += (toAdd as DictionaryListsStringUlongPair).ulongValue;
		}

		/// <summary>
		/// Walks every index with this key and stops at the first whose stringValue equals this
		/// one's, else returns -1. Example: keys [a,b,a] with stringValues [x,y,z]; searching a
		/// with z checks index 0, resumes at 1 and returns 2.
		/// </summary>
		public virtual int search<T>(string name, List<string> keys, List<T> values) where T : DictionaryListsType
		{
			int index = keys.IndexOf(name);
			while(index != -1)
			{
				if ((values[index] as DictionaryListsStringUlongPair).stringValue == stringValue)
				{
					break;
				}
				index = keys.IndexOf(name, index + 1);
			}
			return index;
		}

		public DictionaryListsStringUlongPair(string stringValue, ulong ulongValue)
		{
			this.ulongValue = ulongValue;
			this.stringValue = stringValue;
		}

		public DictionaryListsStringUlongPair()
		{
			ulongValue = 0;
			stringValue = "";
		}
	}

	[Serializable]
	public class DictionaryListsUlongUlongPair : DictionaryListsType
	{
		public ulong ulongValue;
		public ulong ulongCountValue;

		/// <summary>
		/// Only the count is summed; ulongValue identifies the record and is left as it was.
		/// </summary>
		public virtual void add(DictionaryListsType toAdd)
		{
			ulongCountValue += (toAdd as DictionaryListsUlongUlongPair).ulongCountValue;
		}

		public virtual int search<T>(string name, List<string> keys, List<T> values) where T : DictionaryListsType
		{
			int index = keys.IndexOf(name);
			while (index != -1)
			{
				if ((values[index] as DictionaryListsUlongUlongPair).ulongValue == ulongValue)
				{
					break;
				}
				index = keys.IndexOf(name, index + 1);
			}
			return index;
		}

		public DictionaryListsUlongUlongPair(ulong ulongValue, ulong ulongCountValue)
		{
			this.ulongCountValue = ulongCountValue;
			this.ulongValue = ulongValue;
		}

		public DictionaryListsUlongUlongPair()
		{
			ulongCountValue = 0;
			ulongValue = 0;
		}
	}

	[Serializable]
	public class DictionaryLists<ValueType> where ValueType : DictionaryListsType, new()
	{
		public List<string> keys;
		public List<ValueType> values;

		public DictionaryLists()
		{
			keys = new List<string>();
			values = new List<ValueType>();
		}

		public string ConvertListToJSon()
		{
			return JsonUtility.ToJson(this);
		}

		/// <summary>
		/// On a match the stored record absorbs the argument; otherwise the argument instance
		/// itself is appended. Example with pairs: (a,x,3), (a,y,2), (a,x,1) leave keys [a,a] and
		/// counts x:4, y:2.
		/// </summary>
		public void AddRecord(string name, ValueType value)
		{
			int index = value.search(name, keys, values);
			if (index >= 0)
			{
				values[index].add(value);
			}
			else
			{
				keys.Add(name);
				values.Add(value);
			}
		}

		/// <summary>
		/// Matches on key alone and returns only the first record; a missing key yields a fresh
		/// default value that is not added.
		/// </summary>
		public ValueType GetRecordValue(string name)
		{
			int index = keys.IndexOf(name);
			if (index >= 0)
			{
				return values[index];
			}
			else
			{
				return new ValueType();
			}
		}

		public List<ValueType> GetRecordsValue(string name)
		{
			List<ValueType> toReturn = new List<ValueType>(); 
			int index = keys.IndexOf(name);
			while (index != -1)
			{
				toReturn.Add(values[index]);
				index = keys.IndexOf(name, index+1);
			}
			return toReturn;
		}

		/// <summary>
		/// Returns the live list, as GetAllKeys does; any edit must keep both lists the same length
		/// and order.
		/// </summary>
		public List<ValueType> GetAllValues()
		{
			return values;
		}

		public List<string> GetAllKeys()
		{
			return keys;
		}
	}
}
