using System;
using System.Collections.Generic;
using UnityEngine;

namespace Engine.Components
{
	//================================================================================
	// Набор именованных значений, заданных в инспекторе (ключ - значение).
	// Поиск по ключу строится при первом обращении; отсутствующий ключ даёт
	// значение по умолчанию.
	public abstract class KeyValueContainer<TValue> : MonoBehaviour
	{
		[Serializable]
		public class Entry
		{
			public string Key;
			public TValue Value;
		}

		[SerializeField]
		protected List<Entry> mItems = new List<Entry>();

		private Dictionary<string, TValue> mLookup;

		//-------------------------------------------------
		public TValue this[string theKey]
		{
			get
			{
				TValue aValue;
				GetLookup().TryGetValue(theKey, out aValue);
				return aValue;
			}
		}

		public IEnumerable<TValue> Values
		{
			get { return GetLookup().Values; }
		}

		//-------------------------------------------------
		private Dictionary<string, TValue> GetLookup()
		{
			if (mLookup == null)
			{
				mLookup = new Dictionary<string, TValue>();
				if (mItems != null)
				{
					foreach (Entry aEntry in mItems)
					{
						if (aEntry != null && aEntry.Key != null)
						{
							mLookup[aEntry.Key] = aEntry.Value;
						}
					}
				}
			}
			return mLookup;
		}
	}
	//================================================================================
}
