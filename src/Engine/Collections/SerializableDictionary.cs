/*
 * Makes a Dictionary survive Unity serialization by mirroring it into two parallel lists of keys
 * and values, which Unity can store. Before saving, the lists are rebuilt from the entries. After
 * loading, the dictionary is rebuilt from the lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Engine.Collections
{
    //================================================================================
    // Дешевая но эксплуатационная реализация сериализации словаря.
    // Не является самым быстрым словарем при доступе, так как сеарилизует в списки доступа.
    [System.Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>,
        ISerializationCallbackReceiver
    {
        //-------------------------------------------------
        [SerializeField]
        private List<TKey> mKeys = new List<TKey>();

        [SerializeField]
        private List<TValue> mValues = new List<TValue>();

        //-------------------------------------------------
        public SerializableDictionary() { }

        //-------------------------------------------------
        public void OnBeforeSerialize()
        {
            // The lists are cleared first so removed entries are not written again.
            mKeys.Clear();
            mValues.Clear();

            foreach (KeyValuePair<TKey, TValue> aKeyValuePair in this)
            {
                mKeys.Add(aKeyValuePair.Key);
                mValues.Add(aKeyValuePair.Value);
            }
        }

        //-------------------------------------------------
        public void OnAfterDeserialize()
        {
            // Entries are replaced wholesale by the loaded lists. A length mismatch throws, and a
            // duplicate key makes Add throw as well.
            Clear();

            if (mKeys.Count != mValues.Count)
            {
                throw new System.Exception(
                    String.Format("Error! Can't deserialzie dictionary.")
                    );
            }

            for (int i = 0; i < mKeys.Count; i++)
            {
                Add(mKeys[i], mValues[i]);
            }
        }
    }
    //================================================================================
}
