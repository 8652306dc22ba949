/*
 * Drives the suit display of one wardrobe object. Nothing happens until its build completes. Then
 * it finds the heavy-suit tech feature, prepares the suit materials and shows the normal and
 * alternative suits. The exclusive suit appears only if its DLC is owned, and the heavy suit once
 * its feature is learned. Finally it registers with ChangeSuitSystem so colour changes reach it.
 * The colour methods use the materials made in that setup, so they must not run before OnBuild.
 */
using System.Collections.Generic;
using _01_TelsaRen.Scripts.SDK;
using Evlemex.DevConsole;
using TechTree.Features;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.Wardrobe
{
    [Cheatable(true)]
    public class WardrobeSuits : MonoBehaviour
    {
        [SerializeField] private List<MeshRenderer> normalSuitRenderers;
        [SerializeField] private List<MeshRenderer> alternativeSuitRenderers;
        [SerializeField] private List<MeshRenderer> exclusiveSuitRenderers;
        [SerializeField] private List<MeshRenderer> heavySuitRenderers;
        [SerializeField] private List<MeshRenderer> heavyHelmetRenderers;

        [SerializeField] private Texture normalSuitAlbedo;
        [SerializeField] private Texture alternativeSuitAlbedo;

        [SerializeField] private GameObject normalSuitGameObject;
        [SerializeField] private GameObject alternativeSuitGameObject;
        [SerializeField] private GameObject exclusiveSuitGameObject;
        [SerializeField] private GameObject heavySuitGameObject;

        /// <summary>
        /// Normal and alternative hold per-wardrobe material instances. Exclusive and heavy hold
        /// shared material assets, so colour changes on them reach every renderer using those
        /// assets.
        /// </summary>
        Material normalSuitMaterial;
        Material alternativeSuitMaterial;
        Material exclusiveSuitMaterial;
        Material heavySuitMaterial;
        Material heavyHelmetMaterial;

        HeavySuitFeature heavySuitFeature;
        
        [SerializeField] BuildStepByStep buildStepByStep;

        private void Awake()
        {
            // A wardrobe whose build never completes never sets up materials or joins
            // ChangeSuitSystem.
            buildStepByStep.OnBuildComplete += OnBuild;
        }

        public void OnBuild()
        {
            // Unsubscribing first makes setup run once even if the build event fires again.
            buildStepByStep.OnBuildComplete -= OnBuild;
            heavySuitFeature = MonoSingleton<GameControllerSecond>.Instance.PossibleFeatures.FindNecessaryFeature<HeavySuitFeature>();
            // A feature learned later shows the heavy suit through this event; one already learned
            // is handled in CheckSuitAvailability.
            heavySuitFeature.OnFeatureUnlocked += UnlockHeavySuit;
            SetupMaterials();
            ShowSuits();
            MonoSingleton<ChangeSuitSystem>.Instance.wardrobeSuits.Add(this);
        }

        private void OnDestroy()
        {
            // The feature is only looked up in OnBuild, so it is null for a wardrobe that was
            // never built.
            if (heavySuitFeature != null)
            {
                heavySuitFeature.OnFeatureUnlocked -= UnlockHeavySuit;
            }
            MonoSingleton<ChangeSuitSystem>.Instance.wardrobeSuits.Remove(this);
            buildStepByStep.OnBuildComplete -= OnBuild;
        }

        private void CheckSuitAvailability()
        {
            exclusiveSuitGameObject.SetActive(SDKFacade.Instance.IsDLCBought(DLC.DLC_Steam_ExclusiveSuit));
            if (heavySuitFeature.WasLearned)
            {
                UnlockHeavySuit();
            }
        }

        [Cheat("Unlocks suits in wardrobe, NEED BUILT WARDROBE!")]
        private void UnlockSuits()
        {
            exclusiveSuitGameObject.SetActive(true);
            heavySuitGameObject.SetActive(true);
        }

        private void SetupMaterials()
        {
            // Renderer.material creates an instance for this renderer. The same instance is then
            // given to the other renderers, so one texture and colour setting covers the whole
            // suit.
            normalSuitMaterial = normalSuitRenderers[0].material;
            normalSuitMaterial.SetTexture("_Albedo", normalSuitAlbedo);
            alternativeSuitMaterial = alternativeSuitRenderers[0].material;
            alternativeSuitMaterial.SetTexture("_Albedo", alternativeSuitAlbedo);
            exclusiveSuitMaterial = exclusiveSuitRenderers[0].sharedMaterial;
            heavySuitMaterial = heavySuitRenderers[0].sharedMaterial;
            heavyHelmetMaterial = heavyHelmetRenderers[0].sharedMaterial;
            UpdateSuitsMainColors();
            // Indexes alternativeSuitRenderers with the normal list's count, so that list must
            // have at least as many entries. Index 0 of each list is skipped because it already
            // owns the instance.
            for (int i = 1; i < normalSuitRenderers.Count; i++)
            {
                normalSuitRenderers[i].material = normalSuitMaterial;
                alternativeSuitRenderers[i].material = alternativeSuitMaterial;
            }
        }

        public void UpdateSharedMaterialsMainColor(Color color)
        {
            exclusiveSuitMaterial.SetColor("_PlayerColor", color);
            heavySuitMaterial.SetColor("_PlayerColor", color);
            heavyHelmetMaterial.SetColor("_PlayerColor", color);
        }

        /// <summary>
        /// Reads the saved profile colour and applies it to all five materials.
        /// </summary>
        public void UpdateSuitsMainColors()
        {
            var playerData = PlayerProfile.PlayerProfileDataLoader.GetPlayerProfileData();
            normalSuitMaterial.SetColor("_PlayerColor", playerData.playerSuitColor);
            alternativeSuitMaterial.SetColor("_PlayerColor", playerData.playerSuitColor);
            UpdateSharedMaterialsMainColor(playerData.playerSuitColor);
        }
        
        public void UpdateSharedMaterialsSideColors(Color color)
        {
            exclusiveSuitMaterial.SetColor("_PlayerColorProtectors", color);
            heavySuitMaterial.SetColor("_PlayerColorProtectors", color);
            heavyHelmetMaterial.SetColor("_PlayerColorProtectors", color);
        }

        /// <summary>
        /// Unlike the parameterless overload, this touches only the normal and alternative
        /// materials.
        /// </summary>
        public void UpdateSuitsMainColors(PlayerProfile.PlayerProfileData playerData)
        {
            normalSuitMaterial.SetColor("_PlayerColor", playerData.playerSuitColor);
            alternativeSuitMaterial.SetColor("_PlayerColor", playerData.playerSuitColor);
         
        }

        public void UpdateSuitsMainColors(Color color)
        {
            normalSuitMaterial.SetColor("_PlayerColor", color);
            alternativeSuitMaterial.SetColor("_PlayerColor", color);
        }

        private void UnlockHeavySuit()
        {
            heavySuitGameObject.SetActive(true);
        }

        private void ShowSuits()
        {
            normalSuitGameObject.SetActive(true);
            alternativeSuitGameObject.SetActive(true);
            CheckSuitAvailability();
        }
    }
}
