/*
 * Copies a directory tree into a target directory that is first deleted and recreated, creating
 * every subdirectory and then copying every file with overwrite on. Target paths come from
 * replacing each occurrence of the source path text in the found path. The second overload skips
 * entries whose full path contains any excluded string and logs per-entry failures instead of
 * stopping; the first overload has no such handling, so its exceptions reach the caller.
 */
using System.Collections.Generic;
using System.IO;
using Evlemex.OccupyMars.GameSettings;
using UnityEngine;

namespace Evlemex.OccupyMars.Core.DATA
{
    public static class DirectoryCloner
    {
        public static void CloneDirectory(string sourcePath, string targetPath)
        {
            RecreateDirectory(targetPath);
            foreach (string dirPath in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dirPath.Replace(sourcePath, targetPath));
            foreach (string newPath in Directory.GetFiles(sourcePath, "*", SearchOption.AllDirectories))
                File.Copy(newPath, newPath.Replace(sourcePath, targetPath), true);
        }
        public static void CloneDirectory(string sourcePath, string targetPath, List<string> exludedDirectories, List<string> exludedFiles)
        {
            RecreateDirectory(targetPath);

            foreach (string dirPath in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
            {
                try
                {
                    bool isExcluded = false;

                    if (exludedDirectories != null)
                    {
                        for (int j = 0; j < exludedDirectories.Count; j++)
                        {
                            // Exclusion is a plain substring match on the full path, so an entry
                            // "BackupData" skips both .../BackupData/x and .../OldBackupData.
                            if (dirPath.Contains(exludedDirectories[j]))
                            {
                                isExcluded = true;
                                break;
                            }
                        }
                    }

                    if (!isExcluded)
                        Directory.CreateDirectory(dirPath.Replace(sourcePath, targetPath));
                }
                catch (System.Exception ex)
                {
                    // A failure on one entry is logged with its stack trace and the loop moves on
                    // to the next entry.
                    Debug.LogError("Exception caught: " + ex.Message);
                    Debug.LogError("Stack Trace: " + ex.StackTrace);
                }
            }
            foreach (string filePath in Directory.GetFiles(sourcePath, "*", SearchOption.AllDirectories))
            {
                try
                {
                    bool isExcluded = false;
                    
                    if (exludedFiles != null)
                    {
                        for (int j = 0; j < exludedFiles.Count; j++)
                        {
                            if (filePath.Contains(exludedFiles[j]))
                            {
                                isExcluded = true;
                                break;
                            }
                        }
                    }
                    // Files are also matched against the excluded directory strings, so files
                    // inside a skipped directory are not copied into a target folder that was
                    // never created.
                    if (exludedDirectories != null && !isExcluded)
                    {
                        for (int j = 0; j < exludedDirectories.Count; j++)
                        {
                            if (filePath.Contains(exludedDirectories[j]))
                            {
                                isExcluded = true;
                                break;
                            }
                        }
                    }
                    
                    if (!isExcluded)
                        File.Copy(filePath, filePath.Replace(sourcePath, targetPath), true);
                }
                catch (System.Exception ex)
                {
                    Debug.LogError("Exception caught: " + ex.Message);
                    Debug.LogError("Stack Trace: " + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Deletes the target recursively if present, then creates it empty. On failure it logs,
        /// stores CrushDetected as true through the settings loader and returns normally, so the
        /// caller goes on copying.
        /// </summary>
        private static void RecreateDirectory(string directoryPath)
        {
            try
            {
                if (Directory.Exists(directoryPath))
                    Directory.Delete(directoryPath, true);
                Directory.CreateDirectory(directoryPath);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
                SettingJsonLoader.Loader.SaveValue("CrushDetected", true.ToString());
            }
        }
    }
}
