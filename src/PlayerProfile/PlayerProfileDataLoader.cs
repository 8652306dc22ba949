/*
 * Reads and writes the player profile with ES2 under one fixed profile tag, plus a second tag that
 * holds a format version number. A save always writes the V9 layout with version 9. A load picks
 * the reader from the stored version: no version tag means V7, 8 or lower means V8, and anything
 * above 8 means V9. Each reader copies its fields into a fresh PlayerProfileData. The first load
 * of a save that lacks the culture marker re-saves the profile under invariant culture and then
 * writes that marker.
 */
using System.Globalization;
using _01_TelsaRen.Scripts.SDK;
using DataModules;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PlayerProfile
{
    public class PlayerProfileDataLoader : MonoBehaviour
    {
        /// <summary>
        /// LoadPlayerData uses this only when no save exists. It builds a new instance from this
        /// value instead of returning the value itself.
        /// </summary>
        [SerializeField]
        PlayerProfileData defaultPlayerData;

        const string PROFILE_SAVE_TAG = "playerProfile?tag=playerProfile";

        const string PROFILE_VERSION_SAVE_TAG = "playerProfile?tag=playerProfileVersion";
        /// <summary>
        /// Checks only the profile tag. The version tag is not needed, because a missing version
        /// falls back to the V7 reader.
        /// </summary>
        public static bool CheckIfSaveExists()
        {
            return ES2.Exists(PROFILE_SAVE_TAG);
        }
        
        public static PlayerProfileData GetPlayerProfileData()
        {
            return GetPlayerDataFromSave();
        }
        
        /// <summary>
        /// The version number is written after the profile, and 9 is the value that makes
        /// GetPlayerDataFromSave choose Load_V9.
        /// </summary>
        public static void SavePlayerData(PlayerProfileData profileToSave)
        {
            PlayerProfileDataES2_V9 playerDataES2 = new PlayerProfileDataES2_V9(profileToSave);
            ES2.Save(playerDataES2, PROFILE_SAVE_TAG);
            ES2.Save(9, PROFILE_VERSION_SAVE_TAG);
        }

        /// <summary>
        /// An instance method because the fallback needs the serialized defaultPlayerData. When a
        /// save exists, it loads the same way as the static GetPlayerProfileData.
        /// </summary>
        public PlayerProfileData LoadPlayerData()
        {
            PlayerProfileData newPlayerProfileData;

            bool exists = ES2.Exists(PROFILE_SAVE_TAG);
            if (exists)
            {
                newPlayerProfileData = GetPlayerDataFromSave();
            }
            else
            {
                newPlayerProfileData = new PlayerProfileData(defaultPlayerData);
                GetPlayerNameFromShop(newPlayerProfileData);
            }

            return newPlayerProfileData;
        }

        /// <summary>
        /// If ES2 returns null, loadedData is left untouched. The V7 layout has no physique or
        /// kickstarter field, so those keep the values of the new instance.
        /// </summary>
        public static void Load_V7(PlayerProfileData loadedData)
        {
             PlayerProfileDataES2_V7 playerBasicData = ES2.Load<PlayerProfileDataES2_V7>(PROFILE_SAVE_TAG);

            if (playerBasicData == null) return;
            loadedData.profileName = playerBasicData.profileName;
            loadedData.playerAvatarSex = playerBasicData.playerAvatarSex;
            loadedData.playerHeadIndex = playerBasicData.headIndex;
            loadedData.playerHairIndex = playerBasicData.hairIndex;
            loadedData.playerBeardIndex = playerBasicData.beardIndex;
            loadedData.playerEyeColorIndex = playerBasicData.playerEyeColorIndex;
            loadedData.playerSkinColorIndex = playerBasicData.playerSkinColorIndex;
            loadedData.playerAgeIndex = playerBasicData.playerAgeIndex;

            loadedData.playerSuitColor = playerBasicData.playerSuitColor;
            loadedData.playerPatch = playerBasicData.playerPatch;
            loadedData.playerHairColorIndex = playerBasicData.playerHairColorIndex;
            loadedData.playerSuit = playerBasicData.playerSuit;
        }

        /// <summary>
        /// Adds the physique index to the V7 field set. Unlike Load_V7, this reader does not check
        /// for null.
        /// </summary>
        public static void Load_V8(PlayerProfileData loadedData)
        {
            PlayerProfileDataES2_V8 playerBasicData = ES2.Load<PlayerProfileDataES2_V8>(PROFILE_SAVE_TAG);

            loadedData.profileName = playerBasicData.profileName;
            loadedData.playerAvatarSex = playerBasicData.playerAvatarSex;
            loadedData.playerHeadIndex = playerBasicData.headIndex;
            loadedData.playerHairIndex = playerBasicData.hairIndex;
            loadedData.playerBeardIndex = playerBasicData.beardIndex;
            loadedData.playerEyeColorIndex = playerBasicData.playerEyeColorIndex;
            loadedData.playerSkinColorIndex = playerBasicData.playerSkinColorIndex;
            loadedData.playerAgeIndex = playerBasicData.playerAgeIndex;

            loadedData.playerSuitColor = playerBasicData.playerSuitColor;
            loadedData.playerPatch = playerBasicData.playerPatch;
            loadedData.playerHairColorIndex = playerBasicData.playerHairColorIndex;
            loadedData.playerSuit = playerBasicData.playerSuit;
            loadedData.playerPhysiqueIndex = playerBasicData.playerPhysiqueIndex;
        }
        
        /// <summary>
        /// Adds the kickstarter flag to the V8 field set. A true flag can still be cleared by
        /// CheckIfKickstarterActive.
        /// </summary>
        public static void Load_V9(PlayerProfileData loadedData)
        {
            PlayerProfileDataES2_V9 playerBasicData = ES2.Load<PlayerProfileDataES2_V9>(PROFILE_SAVE_TAG);

            loadedData.profileName = playerBasicData.profileName;
            loadedData.playerAvatarSex = playerBasicData.playerAvatarSex;
            loadedData.playerHeadIndex = playerBasicData.headIndex;
            loadedData.playerHairIndex = playerBasicData.hairIndex;
            loadedData.playerBeardIndex = playerBasicData.beardIndex;
            loadedData.playerEyeColorIndex = playerBasicData.playerEyeColorIndex;
            loadedData.playerSkinColorIndex = playerBasicData.playerSkinColorIndex;
            loadedData.playerAgeIndex = playerBasicData.playerAgeIndex;

            loadedData.playerSuitColor = playerBasicData.playerSuitColor;
            loadedData.playerPatch = playerBasicData.playerPatch;
            loadedData.playerHairColorIndex = playerBasicData.playerHairColorIndex;
            loadedData.playerSuit = playerBasicData.playerSuit;
            loadedData.playerPhysiqueIndex = playerBasicData.playerPhysiqueIndex;
            
            loadedData.isKickstarter = playerBasicData.playerKickstarterActive;

            if (loadedData.isKickstarter)
            {
                CheckIfKickstarterActive(loadedData);
            }
        }
        
        private static PlayerProfileData GetPlayerDataFromSave()
        {
            // The marker tag records that the profile was last written under invariant culture.
            bool cultureInvariant = ES2.Exists("playerProfile?tag=playerProfileCultureInvariant");
            // The thread's current culture is captured here and handed back to SetCulture at the
            // end, after reads and writes that may use other cultures.
            var savedUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // A save without the marker is read with the current culture, and a save with the
            // marker is read with invariant culture.
            DataManager.Instance.SaveFileManager.SetCulture(cultureInvariant? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture);
            PlayerProfileData loadedData = ScriptableObject.CreateInstance<PlayerProfileData>();
            
            if (ES2.Exists(PROFILE_SAVE_TAG))
            {
                if (ES2.Exists(PROFILE_VERSION_SAVE_TAG))
                {
                    int saveVersion = ES2.Load<int>(PROFILE_VERSION_SAVE_TAG);
                    // For example, a stored 9 selects Load_V9, while 8, 5 or 0 all select Load_V8.
                    if (saveVersion > 8)
                    {
                        Load_V9(loadedData);
                    }
                    else
                    {
                        Load_V8(loadedData);
                    }
                }
                else
                {
                    Load_V7(loadedData);
                    
                }
            }
            // Runs only on a load without the marker. The profile is re-saved as V9 under
            // invariant culture, and the marker is written, so later loads take the invariant
            // branch.
            if (!cultureInvariant)
            {
                DataManager.Instance.SaveFileManager.SetCulture(CultureInfo.InvariantCulture);
                if (ES2.Exists(PROFILE_SAVE_TAG))
                {
                    SavePlayerData(loadedData);
                }

                // The marker is written even when no profile exists.
                ES2.Save(true, "playerProfile?tag=playerProfileCultureInvariant");
            }
            
            DataManager.Instance.SaveFileManager.SetCulture(savedUICulture);
            return loadedData;
        }
        
        /// <summary>
        /// When the SDK is not initialized, the name from the default data stays in place.
        /// </summary>
        void GetPlayerNameFromShop(PlayerProfileData loadedProfileData)
        {
            if (SDKFacade.Instance.Initialized)
            {
                loadedProfileData.profileName = SDKFacade.Instance.GetPlayerName();
            }
        }

        private static void CheckIfKickstarterActive(PlayerProfileData loadedData)
        {
            // Without the importer singleton, the saved kickstarter flag is kept as it is.
            if (MonoSingleton<KickstarterModelImporter>.Instance == null)
            {
                return;
            }

            if (!MonoSingleton<KickstarterModelImporter>.Instance.CheckIfKickstartersExists())
            {
                loadedData.isKickstarter = false;
            }

        }
    }
}
