/*
 * Keeps a list of blocked key names behind IKeyBlocker. Adding does not check for duplicates, so a
 * name stays blocked until every entry carrying it has been removed.
 */
using System.Collections.Generic;
using System.Linq;

namespace Utils.KeyBlocker
{
    [System.Serializable]
    public class BlockedKey
    {
        public string KeyName;

        public BlockedKey(string keyName)
        {
            KeyName = keyName;
        }
    }

    public class KeyBlocker : IKeyBlocker
    {
        private List<BlockedKey> currentBlockedKeys = new List<BlockedKey>();

        public void AddBlockedKey(BlockedKey blockedKey)
        {
            currentBlockedKeys.Add(blockedKey);
        }

        public bool IsKeyBlocked(string keyName)
        {
            // Compares by KeyName string, so any entry with an equal name counts, whichever object
            // was added.
            return currentBlockedKeys.Any(blockedKey => blockedKey.KeyName == keyName);
        }

        /// <summary>
        /// Matches by object reference because BlockedKey does not override Equals, so a new
        /// BlockedKey with the same name removes nothing.
        /// </summary>
        public void RemoveBlockedKey(BlockedKey blockedKey)
        {
            if (currentBlockedKeys.Contains(blockedKey))
                currentBlockedKeys.Remove(blockedKey);
        }

        public void RemoveBlockedKey(string keyName)
        {
            for(int i = 0; i < currentBlockedKeys.Count; i++)
            {
                if(currentBlockedKeys[i].KeyName == keyName)
                {
                    // The break stops after the first match, so a duplicate entry remains and
                    // keeps the name blocked.
                    currentBlockedKeys.RemoveAt(i);
                    break;
                }
            }
        }
    }
}
