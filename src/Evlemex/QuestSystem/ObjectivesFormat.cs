/*
 * Stores named float values in an asset created from the editor menu. It derives from Odin's
 * SerializedScriptableObject, which serializes the dictionary. Only keys already in the dictionary
 * can be changed. An unknown key logs a message, and reading one returns 0.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Evlemex.QuestSystem
{
    [CreateAssetMenu(fileName = "NewObjectivesFormat", menuName = "Missions/New Objectives Format")]
    public class ObjectivesFormat : SerializedScriptableObject
    {
        public Dictionary<string, float> formats = new Dictionary<string, float>();

        //Ustawia nowa wartosc klucza
        public void SetValue(string key, float value)
        {
            if (formats.ContainsKey(key))
                formats[key] = value;
            else
                Debug.Log("Nie mam klucza " + key);
        }

        //Pobiera wartosc klucza i ja zwraca
        public float GetValue(string key)
        {
            if (formats.ContainsKey(key))
                return formats[key];
            else
            {
                Debug.Log("Nie mam klucza " + key);
                return 0;
            }
        }

        //Zwraca element pod indeksem
        public KeyValuePair<string, float> GetPairAtIndex(int index)
        {
            // Order follows the dictionary's enumeration order; an index outside 0 to Count-1
            // throws.
            return formats.ElementAt(index);
        }
    }
}
