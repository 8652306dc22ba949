/*
 * Backs up persistent data into a folder under the redundant data path when the version file is
 * missing or holds a different version than the running application, then records the current
 * version. The folder name is redundantDataPath with a suffix appended directly, so any separator
 * must already be part of redundantDataPath.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Evlemex.OccupyMars.Core.DATA 
{
    public class PersistentDataInitializer
    {
        private readonly string persistentDataPath;
        private readonly string redundantDataPath;
        private readonly string gameVersionFileName;

        public PersistentDataInitializer(string persistentDataPath, string redundantDataPath, string gameVersionFileName)
        {
            this.persistentDataPath = persistentDataPath;
            this.redundantDataPath = redundantDataPath;
            this.gameVersionFileName = gameVersionFileName;
        }

        public void InitializePersistentData()
        {
            List<string> exludedDirectories = new List<string>();
            // The excluded path is built from Application.persistentDataPath, not from the
            // constructor's path, and DirectoryCloner matches it by substring.
            string backupExcludePath = Path.Combine(Application.persistentDataPath, "BackupData");
            exludedDirectories.Add(backupExcludePath);
            string targetFilePath = persistentDataPath + "/" + gameVersionFileName;
            if (!File.Exists(targetFilePath))
            {
                // With no version file the suffix is a fixed literal.
                string exportToPath = redundantDataPath+ "0.122.2";
                DirectoryCloner.CloneDirectory(persistentDataPath, exportToPath, exludedDirectories, null);
            }
            else if (Application.version != File.ReadAllText(targetFilePath))
            {
                // The suffix is the stored version text: stored A with running B copies into
                // redundantDataPath + A, then the file is rewritten to B so the next launch copies
                // nothing.
                DirectoryCloner.CloneDirectory(persistentDataPath, redundantDataPath + File.ReadAllText(targetFilePath), exludedDirectories, null);
            }

            File.WriteAllText(targetFilePath, Application.version);
        }
    }
}
