/*
 * Drives an avatar preview from a PlayerProfileData held in avatarData. Each ChangePreview method
 * writes one field into avatarData, reapplies the whole profile through the base
 * ActorProfileUpdater, and then refreshes the head and helmet using the current IsHelmetOnInEditor
 * flag. SetDefaultData must run first, because every change method does nothing while avatarData
 * is null. avatarData is assigned the caller's object by reference, so every preview edit lands in
 * that same profile instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PlayerProfile
{
    public class PlayerProfileAvatarEditor : ActorProfileUpdater
    {
        /// <summary>
        /// Only code in this assembly can set this flag, and every head and helmet refresh reads it
        /// again.
        /// </summary>
        public bool IsHelmetOnInEditor { get; internal set; }

        /// <summary>
        /// Stores the given profile by reference rather than copying it, then applies it in full.
        /// </summary>
        public void SetDefaultData(PlayerProfileData currentPlayerProfileData)
        {
            avatarData = currentPlayerProfileData;
            base.ApplyProfileData();
            UpdateHeadAndHelmet(IsHelmetOnInEditor);
        }

        /// <summary>
        /// Sets sex and head index before a single reapply, so the profile is never applied with
        /// the new sex and the old head index.
        /// </summary>
        public void ChangePreviewSex(PlayerAvatarSex playerSex, int newGenderHeadIndex)
        {
            if (avatarData != null)
            {
                avatarData.playerAvatarSex = playerSex;
                avatarData.playerHeadIndex = newGenderHeadIndex;
                base.ApplyProfileData();
                UpdateHeadAndHelmet(IsHelmetOnInEditor);
            }
        }
        /// <summary>
        /// Changes no field. It only reapplies the current avatarData and refreshes the head and
        /// helmet.
        /// </summary>
        public void ChangePreviewKickstarter()
        {
            if (avatarData != null)
            {
                base.ApplyProfileData();
                UpdateHeadAndHelmet(IsHelmetOnInEditor);
            }
        }
        
        /// <summary>
        /// Does the same as ChangePreviewKickstarter: no field is written before the reapply.
        /// </summary>
        public void RestoreFromKickstarter()
        {
            if (avatarData != null)
            {
                base.ApplyProfileData();
                UpdateHeadAndHelmet(IsHelmetOnInEditor);
            }
        }

        public void ChangePreviewHead(int newHeadIndex)
        {
            if (avatarData != null)
            {
                avatarData.playerHeadIndex = newHeadIndex;
                base.ApplyProfileData();
                UpdateHeadAndHelmet(IsHelmetOnInEditor);
            }
        }
        
        public void ChangePreviewHair(int newHairIndex)
        {
            if (avatarData != null)
            {
                avatarData.playerHairIndex = newHairIndex;
                base.ApplyProfileData();
                UpdateHeadAndHelmet(IsHelmetOnInEditor);
            }
        }

        public void ChangePreviewBeard(int newBeardIndex)
        {
            if (avatarData != null)
            {
                avatarData.playerBeardIndex = newBeardIndex;
                base.ApplyProfileData();
                UpdateHeadAndHelmet(IsHelmetOnInEditor);
            }
        }

        public void ChangePreviewSuitColor(Color newColor)
        {
            if (avatarData != null)
            {
                avatarData.playerSuitColor = newColor;
                base.ApplyProfileData();
                UpdateHeadAndHelmet(IsHelmetOnInEditor);
            }
        }

        public void ChangePreviewPatch(Texture2D newPatchTexture)
        {
            if (avatarData != null)
            {
                avatarData.playerPatch = newPatchTexture;
                base.ApplyProfileData();
                UpdateHeadAndHelmet(IsHelmetOnInEditor);
            }
        }

        public void ChangePreviewHairColor(int newColor)
        {
            if (avatarData != null)
            {
                avatarData.playerHairColorIndex = newColor;
                base.ApplyProfileData();
                UpdateHeadAndHelmet(IsHelmetOnInEditor);
            }
        }
        
        public void ChangePreviewEyesColor(int newColor)
        {
            if (avatarData != null)
            {
                avatarData.playerEyeColorIndex = newColor;
                base.ApplyProfileData();
                UpdateHeadAndHelmet(IsHelmetOnInEditor);
            }
        }

        public void ChangePreviewSkinColor(int newColor)
        {
            if (avatarData != null)
            {
                avatarData.playerSkinColorIndex = newColor;
                base.ApplyProfileData();
                UpdateHeadAndHelmet(IsHelmetOnInEditor);
            }
        }

        public void ChangePreviewAge(int newAgeIndex)
        {
            if (avatarData != null)
            {
                avatarData.playerAgeIndex = newAgeIndex;
                base.ApplyProfileData();
                UpdateHeadAndHelmet(IsHelmetOnInEditor);
            }
        }

        /// <summary>
        /// Unlike the other change methods, this one does not call UpdateHeadAndHelmet after the
        /// reapply.
        /// </summary>
        public void ChangePreviewPhysique(int newPhysiqueIndex)
        {
            if (avatarData != null)
            {
                avatarData.playerPhysiqueIndex = newPhysiqueIndex;
                base.ApplyProfileData();
            }
        }
        
        public void ChangePreviewSuitTexture(int newSuitTextureIndex)
        {
            if (avatarData != null)
            {
                avatarData.playerSuit = newSuitTextureIndex;
                base.ApplyProfileData();
                UpdateHeadAndHelmet(IsHelmetOnInEditor);
            }
        }

        /// <summary>
        /// The empty override keeps the base version from running for this editor preview.
        /// </summary>
        public override void TryUpdatePlayerAvatarData()
        {
        }

        /// <summary>
        /// Calls CreateSourceSkinnedMeshRendererCopy before the head and helmet refresh, each time
        /// the component is enabled.
        /// </summary>
        private void OnEnable()
        {
            CreateSourceSkinnedMeshRendererCopy();
            UpdateHeadAndHelmet(IsHelmetOnInEditor);
        }
    }
}
