/*
 * Persists settings as string key/value pairs in a JSON file named setting.ini under
 * Application.persistentDataPath, through the static Loader instance. The file is read lazily:
 * needLoad stays true until a load succeeds, and GetValue and SaveValue read the file first when
 * it is set. Every SaveValue updates the in-memory SettingJson and rewrites the whole file. Read
 * and write errors are logged rather than thrown.
 */
using SFB;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Networking;
namespace Evlemex.OccupyMars.GameSettings
{
    public class SettingJsonLoader
    {
        public static SettingJsonLoader Loader 
        {
            get 
            {
                return loader;
            }
        }

        /// <summary>
        /// True until the file has been read successfully. GetValue sets it back to true when the
        /// file turns out invalid, so the next call tries again.
        /// </summary>
        private bool needLoad = true;
        private SettingJson json = new SettingJson();
        private static SettingJsonLoader loader = new SettingJsonLoader();
        private static string directoryPath = Application.persistentDataPath;
        private static string path = Application.persistentDataPath + "/setting.ini";
        private static string oldPath = Application.persistentDataPath + "/settings.ini";

        private void SaveToFile()
        {
            try
            {
                // The output is pretty-printed, and the whole list is written each time.
                string settingsResult = JsonUtility.ToJson(json, true);

                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                // File.CreateText creates or truncates the file; File.WriteAllText below then
                // replaces its contents with the JSON.
                using (StreamWriter writer = File.CreateText(path))
                {
                    //Write to it something
                    writer.Write(' ');
                    writer.Close();
                }

                File.WriteAllText(path, settingsResult);
            }

            catch (Exception ex)
            {
                // Errors are only logged, so callers of SaveValue never see a failed write, and
                // the in-memory value stays changed.
                Debug.LogError(ex);
            }
        }
        private bool TryLoadFromFile()
        {
            // The settings.ini file at the same location is deleted on every load attempt.
            if (File.Exists(oldPath))
                File.Delete(oldPath);

            if (!IsFileExist())
                return false;

            // If reading or parsing throws, the error is logged and json keeps its previous
            // contents.
            try
            {
                string jsonStr = File.ReadAllText(path);
                json = JsonUtility.FromJson<SettingJson>(jsonStr);
            }
            catch (Exception ex)
            {
                Debug.LogError($"Exception while loading json from {path}! The file may be corrupted!\n{ex}");
            }
            
            // A null result from FromJson is replaced by an empty SettingJson, so later lookups
            // never dereference null, and the load counts as failed.
            if (json == null)
            {
                json = new SettingJson();
                return false;
            }
            return true;
        }

        public bool IsFileExist()
        {
            return File.Exists(path);
        }

        /// <summary>
        /// After one successful load the answer is cached and the file is not read again, so later
        /// outside edits to it are not seen.
        /// </summary>
        public bool IsFileValid()
        {
            if (!IsFileExist())
                return false;
            if (!needLoad)
                return true;
            bool result = TryLoadFromFile();
            needLoad = !result;
            return result;  
        }

        public bool GetValue(string key, out string result)
        {
            // On an invalid file, needLoad is set so the next call reloads, and the key is
            // reported as missing with a null result.
            if (!IsFileExist() || !IsFileValid()) 
            {
                if (IsFileExist())
                {
                    Debug.LogWarning($"The {path} file is invalid! Acting as if the file does not exist.");
                    needLoad = true;
                }
                result = null;
                return false;
            }

            if (needLoad)
            {
                TryLoadFromFile();
                needLoad = false;
            }
            return json.GetValue(key, out result);
        }

        /// <summary>
        /// The file is loaded first, when needed, so existing keys are kept; otherwise the rewrite
        /// would leave only the keys held in memory. needLoad is cleared even if that load fails.
        /// </summary>
        public void SaveValue(string key, string value)
        {
            if (needLoad)
            {
                TryLoadFromFile();
                needLoad = false;
            }
            json.SaveValue(key, value);
            SaveToFile();
        }
    }

    [Serializable]
    public class SettingJson 
    {
        [SerializeField] public List<SettingJsonElement> settings = new List<SettingJsonElement>();
        /// <summary>
        /// A linear search: the first element with a matching key wins, and keys are compared
        /// case-sensitively by string.Equals.
        /// </summary>
        public bool GetValue(string key, out string result) 
        {
            foreach (SettingJsonElement setting in settings)
            {
                if (setting.key.Equals(key))
                {
                    result = setting.value;
                    return true;
                }
            }
            result = null;
            return false;
        }

        /// <summary>
        /// Updates the first element with this key or appends a new one, so keys added only through
        /// this method stay unique.
        /// </summary>
        public void SaveValue(string key, string value)
        {
            for (int i = 0; i < settings.Count; i++)
            {
                if (settings[i].key.Equals(key))
                {
                    settings[i].value = value;
                    return;
                }
            }
            settings.Add(new SettingJsonElement(key, value));
        }

        /// <summary>
        /// JsonUtility writes the public key and value fields as one entry of the settings list.
        /// </summary>
        [Serializable]
        public class SettingJsonElement
        {
            [SerializeField] public string key;
            [SerializeField] public string value;

            public SettingJsonElement(string key, string value)
            {
                this.key = key;
                this.value = value;
            }
        }
    }
}
