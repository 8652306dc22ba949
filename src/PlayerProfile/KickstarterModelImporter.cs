/*
 * Loads one head model from an asset bundle in the streaming assets folder and caches it.
 * ImportBundle tries the configured entries in list order, keeps the first bundle that opens and
 * records its index so GetCurrentKickstarterToCopy can return the matching settings. After a
 * successful load, later calls return the cached object without touching disk; on failure null is
 * returned and the next call tries again.
 */
using System.Collections.Generic;
using System.IO;
using UltimateSurvival;
using UnityEngine;

namespace PlayerProfile
{
    public class KickstarterModelImporter : MonoSingleton<KickstarterModelImporter>
    {
        [SerializeField] List<KickstarterHeadElement> kickstarterHeads = new List<KickstarterHeadElement>();

        GameObject currentKickstarterHead;
        bool bundleLoaded = false;
        int kickstarterLoaded;

        public GameObject ImportBundle()
        {
            
            if (bundleLoaded)
                return currentKickstarterHead;

            // Gives up before any bundle is opened when none of the listed files is present.
            if (!CheckIfKickstartersExists())
                return null;

            for (int i = 0; i < kickstarterHeads.Count; i++)
            {
                AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, kickstarterHeads[i].KickstarterBundleName));
                if (bundle == null)
                    continue;
                else
                {
                    // The first bundle that opens ends the search; whether the asset was found is
                    // checked after the loop.
                    currentKickstarterHead = bundle.LoadAsset(kickstarterHeads[i].KickstarterModelName) as GameObject;
                    kickstarterLoaded = i;
                    break;
                }
            }

            if (currentKickstarterHead == null)
            {
                return null;
            }

            bundleLoaded = true;
            return currentKickstarterHead;
        }

        public KickstarterHeadElement GetCurrentKickstarterToCopy()
        {
            if (currentKickstarterHead == null)
                return null;

            // Returns the serialized list entry itself; callers copy it through the
            // KickstarterHeadElement copy constructor.
            return kickstarterHeads[kickstarterLoaded];
        }

        /// <summary>
        /// True as soon as any listed bundle file exists; an empty list gives false.
        /// </summary>
        public bool CheckIfKickstartersExists()
        {
            for (int i = 0; i < kickstarterHeads.Count; i++)
            {
                if (File.Exists(Path.Combine(Application.streamingAssetsPath, kickstarterHeads[i].KickstarterBundleName)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
