/*
 * Applies a saved player appearance profile to a character rig. It rebinds the chosen suit mesh
 * onto the existing skeleton, sets face parts through the attached FacePartsChanger, and writes
 * suit color, patch and albedo into the shared materials. It also drives body blend shapes for
 * physique. OnEnable first makes hidden copies of the source renderers once, then loads the
 * profile, and ApplyProfileData runs the steps in a fixed order, starting with the bone rebuild
 * that selects the suit helper later steps read. Steps that mirror themselves call
 * MarsCoopActorProfileUpdater when it is set; otherwise they subscribe a one-shot handler to
 * onPlayerRefferenceSet that sends the same command later.
 */
using Evlemex.OccupyMars.GameSettings;
using Rewired;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Zenject;
using System.Linq;
using VolumetricFogAndMist;
using static UltimateSurvivalMod.TransformDeepChildExtension;

namespace PlayerProfile
{
    /// <summary>
    /// Unity adds a FacePartsChanger to the same GameObject when this component is added, which is
    /// what SetFaceChangerComponent's GetComponent lookup relies on. The component keeps one live
    /// suit renderer, one helmet renderer and an optional helmet-only renderer, and replaces their
    /// bones, mesh and materials whenever the saved suit or sex changes.
    /// </summary>
    [RequireComponent(typeof(FacePartsChanger))]
    public class ActorProfileUpdater : MonoBehaviour
    {

        /// <summary>
        /// Shader property names; the same strings are passed to MarsCoopActorProfileUpdater so the
        /// other side writes the same properties.
        /// </summary>
        const string colorShaderVariableName = "_PlayerColor";
        const string playerPatchVariableName = "_PlayerPatch";
        const string playerSuitVariableName = "_Albedo";

        public MarsCoopActorProfileUpdater MarsCoopActorProfileUpdater { get { return marsCoopActorProfileUpdater; } }

        [SerializeField]
        private GameObject femaleSuit;
        [SerializeField]
        private GameObject maleSuit;
        [SerializeField]
        private GameObject currentBody;
        [SerializeField]
        private FacePartsChanger faceChanger;
        [SerializeField]
        private GameObject headParent; //head or head with helmet

        /// <summary>
        /// Each glass renderer gets either the transparent or the non-transparent material in
        /// UpdateHeadAndHelmet, depending on the always-render-environment setting.
        /// </summary>
        [SerializeField]
        private Renderer[] helmetGlassRenderers;
        [SerializeField]
        private Material helmetTransparentMaterial;
        [SerializeField]
        private Material helmetNonTransparentMaterial;

        /// <summary>
        /// Live renderers whose bones, mesh and materials GenerateRenderers overwrites. The
        /// matching Copy fields below hold hidden clones taken before any swap, so every rebuild
        /// can start from the unswapped state.
        /// </summary>
        [SerializeField]
        private SkinnedMeshRenderer sourceskinnedMeshRenderer;
        [SerializeField]
        private SkinnedMeshRenderer sourceskinnedMeshRendererFemale;
        [SerializeField]
        private SkinnedMeshRenderer sourceskinnedMeshRendererHelmet;
        [SerializeField]
        private SkinnedMeshRenderer sourceskinnedMeshRendererHelmetOnly;
        /// <summary>
        /// Activated together with the head in ToggleHeadParent, and only when the current suit
        /// helper provides helmet glass.
        /// </summary>
        [SerializeField]
        private GameObject sourceskinnedMeshRendererHelmetGlass;
        /// <summary>
        /// Looked up by SuitProfile. The index sent to MarsCoopActorProfileUpdater comes from
        /// Where(...).Single() on this list, so each profile used must appear exactly once here, or
        /// Single throws.
        /// </summary>
        [SerializeField]
        private List<SuitProfileHelper> avaiableSuits = new List<SuitProfileHelper>();
        [SerializeField]
        private SkinnedMeshRenderer sourceskinnedMeshRendererCopy;
        [SerializeField]
        private SkinnedMeshRenderer sourceskinnedMeshRendererCopyHelmet;
        [SerializeField]
        private SkinnedMeshRenderer sourceskinnedMeshRendererCopyHelmetOnly;
        /// <summary>
        /// Assigned as rootBone of every hidden copy made in CreateSourceSkinnedMeshRendererCopy.
        /// </summary>
        [SerializeField]
        private Transform originalRootBone;

        public SkinnedMeshRenderer SourceskinnedMeshRenderer { get { return sourceskinnedMeshRenderer; } }
        public SkinnedMeshRenderer SourceskinnedMeshRendererHelmet { get { return sourceskinnedMeshRendererHelmet; } }

        /// <summary>
        /// Hidden when the suit helper supplies its own backpack material, shown with
        /// defaultBackpackMaterial otherwise.
        /// </summary>
        [SerializeField]
        private SkinnedMeshRenderer backpack;
        [SerializeField]
        private Material defaultBackpackMaterial;

        /// <summary>
        /// Event raised elsewhere; the Coop* handlers subscribe to it when no
        /// MarsCoopActorProfileUpdater is set yet, to send their command once it fires.
        /// </summary>
        [SerializeField]
        private VoidEventChannelSO onPlayerRefferenceSet;

        /// <summary>
        /// Stays null until a save exists or OnSaveFinished supplies data; every Apply method and
        /// GetCurrentFace dereference it.
        /// </summary>
        protected PlayerProfileData avatarData;
        /// <summary>
        /// Guards CreateSourceSkinnedMeshRendererCopy so the hidden copies are made only once per
        /// component.
        /// </summary>
        private bool sourceDataCreated;
        /// <summary>
        /// Nullable so the first CopyBoneListIfNeeded call always rebuilds: null never equals a
        /// PlayerAvatarSex value.
        /// </summary>
        private PlayerAvatarSex? copiedBonesSex;
        private MarsCoopActorProfileUpdater marsCoopActorProfileUpdater;
        [SerializeField] private HeadShadowUpdater headShadowUpdater;

        /// <summary>
        /// May be preset in the inspector. CopyBoneListIfNeeded compares its SuitProfile with the
        /// saved suit, and ApplySuitTexture and ToggleHeadParent read it without a null check.
        /// </summary>
        [SerializeField] private SuitProfileHelper currentSuitProfileHelper;

        public PlayerProfileData GetAvatarData
        {
            get { return avatarData; }
        }

        public int GetMaleHeadsCount { get { return faceChanger.GetMaleHeadsCount; } }

        public int GetFemaleHeadsCount { get { return faceChanger.GetFemaleHeadsCount; } }

        public int GetMaleHairCount { get { return faceChanger.GetMaleHairCount; } }

        public int GetFemaleHairCount { get { return faceChanger.GetFemaleHairCount; } }

        public int GetMaleBeardCount { get { return faceChanger.GetMaleBeardsCount; } }

        /// <summary>
        /// Fixed at 1 rather than taken from faceChanger as the other counts are.
        /// </summary>
        public int GetFemaleBeardCount { get { return 1; } }

        public GameObject HeadParent { get { return headParent; } }

        /// <summary>
        /// Takes the freshly saved data as the current profile and reapplies it. Passing null
        /// leaves the helmet state to GameControllerSecond. Unlike TryUpdatePlayerAvatarData, it
        /// does not call LoadKickstarter.
        /// </summary>
        public void OnSaveFinished(PlayerProfileData savedData)
        {
            avatarData = savedData;
            ApplyProfileData();
            UpdateHeadAndHelmet(null);
        }

        /// <summary>
        /// When no save exists, avatarData is left as it was and nothing is applied.
        /// LoadKickstarter runs before ApplyProfileData, so whatever it loads is in place before
        /// ChooseKickstarterHead is called.
        /// </summary>
        public virtual void TryUpdatePlayerAvatarData()
        {
            if (!PlayerProfileDataLoader.CheckIfSaveExists()) return;
            avatarData = PlayerProfileDataLoader.GetPlayerProfileData();

            if (avatarData.isKickstarter)
                faceChanger.LoadKickstarter();

            ApplyProfileData();
        }

        /// <summary>
        /// Order matters. CopyBoneListIfNeeded comes first because it sets
        /// currentSuitProfileHelper, which ApplySuitTexture reads. When avatarData.isKickstarter is
        /// set, the head, hair, beard and color steps are replaced by the single ApplayKickstarter
        /// call. The suit color, patch, texture, age and physique steps run in both cases.
        /// </summary>
        protected virtual void ApplyProfileData()
        {
            if (faceChanger == null)
                SetFaceChangerComponent();

            // Start normally sets faceChanger, but Unity calls OnEnable before Start, so the first
            // pass arrives here without it and has to look it up itself.
            if (faceChanger == null)
            {
                Debug.LogError(string.Format("Couldn't find {0} while trying to apply profile data, aborting...\nRoot: {1}", typeof(FacePartsChanger).Name, transform.root));
                return;
            }

            CopyBoneListIfNeeded();

            if (!avatarData.isKickstarter)
            {
                ApplyHead();
                ApplyHair();
                ApplyBeard();
                ApplyHairColor();
                ApplyEyesColor();
                ApplySkinColor();
                ApplyBeardColor();
            }
            else
            {
                ApplayKickstarter();
            }
            ApplySuitColor();
            ApplyPatch();
            ApplySuitTexture();
            ApplyAge();
            ApplyPhysique();
        }

        /// <summary>
        /// Rebuilds only when there is no helper yet, or when the saved suit or sex differs from
        /// the last rebuild. With the helper on suit A and sex Male, saving suit B triggers a
        /// rebuild, and so does switching to Female. Saving the same suit and sex again does
        /// nothing here, and it does not send the co-op command either.
        /// </summary>
        protected void CopyBoneListIfNeeded()
        {
            SuitProfile profile = (SuitProfile)avatarData.playerSuit;
            // Rebuilds only when there is no helper yet, or the saved suit or sex differs from the
            // current one.
            if (currentSuitProfileHelper == null || currentSuitProfileHelper.SuitProfile != profile || copiedBonesSex != avatarData.playerAvatarSex)
            {
                CopyBoneList(profile);
                copiedBonesSex = avatarData.playerAvatarSex;

                // IndexOf on the single helper matching the profile gives its position in
                // avaiableSuits, so the receiving side can pick the same entry from its own list.
                if (marsCoopActorProfileUpdater != null)
                    marsCoopActorProfileUpdater.CmdCopyBoneList(profile, avaiableSuits.IndexOf(avaiableSuits.Where(s => s.SuitProfile == profile).Single()), avatarData.playerAvatarSex);
                else
                    if (onPlayerRefferenceSet != null)
                {
                    // No MarsCoopActorProfileUpdater yet: the command is sent when
                    // onPlayerRefferenceSet fires. The delayed callback removes the handler if the
                    // event never came, and removing an absent handler is a no-op.
                    onPlayerRefferenceSet.OnEventRaised += CoopCopyBoneList;
                    ExecuteAfter.Delay(10, () => { onPlayerRefferenceSet.OnEventRaised -= CoopCopyBoneList; });
                }
            }
        }

        /// <summary>
        /// Reads avatarData when the event fires, so it sends the values current at that time, not
        /// those at subscription. It then removes one subscription of itself.
        /// </summary>
        void CoopCopyBoneList()
        {
            SuitProfile profile = (SuitProfile)avatarData.playerSuit;
            marsCoopActorProfileUpdater.CmdCopyBoneList(profile, avaiableSuits.IndexOf(avaiableSuits.Where(s => s.SuitProfile == profile).Single()), avatarData.playerAvatarSex);
            onPlayerRefferenceSet.OnEventRaised -= CoopCopyBoneList;
        }

        /// <summary>
        /// Any value other than Female activates the male suit. The sync command is sent or
        /// deferred like the others, and UpdateBody then points currentBody at the suit just
        /// activated.
        /// </summary>
        protected void ApplySex()
        {
            if (avatarData.playerAvatarSex == PlayerAvatarSex.Female)
            {
                femaleSuit.SetActive(true);
                maleSuit.SetActive(false);
            }
            else
            {
                maleSuit.SetActive(true);
                femaleSuit.SetActive(false);
            }

            if (marsCoopActorProfileUpdater != null)
                marsCoopActorProfileUpdater.CmdApplySex(avatarData.playerAvatarSex);
            else
                if (onPlayerRefferenceSet != null)
            {
                onPlayerRefferenceSet.OnEventRaised += CoopApplySex;
                ExecuteAfter.Delay(10, () => { onPlayerRefferenceSet.OnEventRaised -= CoopApplySex; });
            }
            UpdateBody(avatarData.playerAvatarSex);
        }

        void CoopApplySex()
        {
            marsCoopActorProfileUpdater.CmdApplySex(avatarData.playerAvatarSex);
            onPlayerRefferenceSet.OnEventRaised -= CoopApplySex;
        }

        /// <summary>
        /// Only records which suit object is the body for ApplyPhysique; it does not change
        /// activation, which ApplySex does.
        /// </summary>
        protected void UpdateBody(PlayerAvatarSex sexGameObject)
        {
            if (sexGameObject == PlayerAvatarSex.Female)
            {
                currentBody = femaleSuit;
            }
            else
            {
                currentBody = maleSuit;
            }

            if (marsCoopActorProfileUpdater != null)
                marsCoopActorProfileUpdater.CmdUpdateBody(sexGameObject);
            else
                if (onPlayerRefferenceSet != null)
            {
                onPlayerRefferenceSet.OnEventRaised += CoopUpdateBody;
                ExecuteAfter.Delay(10, () => { onPlayerRefferenceSet.OnEventRaised -= CoopUpdateBody; });
            }
        }

        void CoopUpdateBody()
        {
            marsCoopActorProfileUpdater.CmdUpdateBody(avatarData.playerAvatarSex);
            onPlayerRefferenceSet.OnEventRaised -= CoopUpdateBody;
        }

        protected void ApplayKickstarter()
        {
            faceChanger.ChooseKickstarterHead();
        }

        /// <summary>
        /// The face changer receives the saved index together with the sex, because head, hair and
        /// beard choices depend on both; the same pattern holds for ApplyHair and ApplyBeard.
        /// </summary>
        protected void ApplyHead()
        {
            int currentHeadIndex = avatarData.playerHeadIndex;
            PlayerAvatarSex sex = avatarData.playerAvatarSex;
            faceChanger.UpdateHead(currentHeadIndex, sex);
        }

        protected void ApplyHair()
        {
            int currentHairIndex = avatarData.playerHairIndex;
            PlayerAvatarSex sex = avatarData.playerAvatarSex;
            faceChanger.UpdateHair(currentHairIndex, sex);
        }

        protected void ApplyBeard()
        {
            int currentBeardIndex = avatarData.playerBeardIndex;
            PlayerAvatarSex sex = avatarData.playerAvatarSex;
            faceChanger.UpdateBeard(currentBeardIndex, sex);
        }

        /// <summary>
        /// The saved index must be below Count. With 4 hair colors, index 3 applies the last color,
        /// while index 4 logs an error and leaves the current color in place.
        /// </summary>
        protected void ApplyHairColor()
        {
            if (faceChanger.HairColors.Count > avatarData.playerHairColorIndex)
                faceChanger.UpdateHairColor(faceChanger.HairColors[avatarData.playerHairColorIndex]);
            else
                Debug.LogError("No hair color assigned");
        }

        /// <summary>
        /// The same bounds rule as hair, but against the Eyes list, and the sex is passed along.
        /// </summary>
        protected void ApplyEyesColor()
        {
            var sex = avatarData.playerAvatarSex;
            if (faceChanger.Eyes.Count > avatarData.playerEyeColorIndex)
                faceChanger.UpdateEyesColor(faceChanger.Eyes[avatarData.playerEyeColorIndex], sex);
            else
                Debug.LogError("No eyes color assigned");
        }

        protected void ApplySkinColor()
        {
            var sex = avatarData.playerAvatarSex;
            if (faceChanger.Skins.Count > avatarData.playerSkinColorIndex)
                faceChanger.UpdateSkinColor(faceChanger.Skins[avatarData.playerSkinColorIndex], sex);
            else
                Debug.LogError("No skin color assigned");
        }

        /// <summary>
        /// Uses the hair color list and the hair color index, so the beard always takes the same
        /// color as the hair.
        /// </summary>
        protected void ApplyBeardColor()
        {
            if (faceChanger.HairColors.Count > avatarData.playerHairColorIndex)
                faceChanger.UpdateBeardColor(faceChanger.HairColors[avatarData.playerHairColorIndex]);
            else
                Debug.LogError("No beard color assigned");
        }

        /// <summary>
        /// Writes the color into sharedMaterials, so every renderer using those material assets
        /// changes too. Body and helmet both get it, and null material slots are skipped.
        /// </summary>
        protected void ApplySuitColor()
        {
            if (marsCoopActorProfileUpdater != null)
                marsCoopActorProfileUpdater.CmdSetSuitColor(colorShaderVariableName, avatarData.playerSuitColor);
            else
                if (onPlayerRefferenceSet != null)
            {
                onPlayerRefferenceSet.OnEventRaised += CoopSetSuitColor;
                ExecuteAfter.Delay(10, () => { onPlayerRefferenceSet.OnEventRaised -= CoopSetSuitColor; });
            }

            foreach (var mat in sourceskinnedMeshRenderer.GetComponent<Renderer>().sharedMaterials)
            {
                if (mat)
                {
                    mat.SetColor(colorShaderVariableName, avatarData.playerSuitColor);
                }
            }
            foreach (var mat in sourceskinnedMeshRendererHelmet.GetComponent<Renderer>().sharedMaterials)
            {
                if (mat)
                {
                    mat.SetColor(colorShaderVariableName, avatarData.playerSuitColor);
                }
            }
        }

        void CoopSetSuitColor()
        {
            marsCoopActorProfileUpdater.CmdSetSuitColor(colorShaderVariableName, avatarData.playerSuitColor);
            onPlayerRefferenceSet.OnEventRaised -= CoopSetSuitColor;
        }
        /// <summary>
        /// Unlike the suit color, the patch texture goes only to the body renderer's materials, not
        /// the helmet's.
        /// </summary>
        protected void ApplyPatch()
        {
            foreach (var mat in sourceskinnedMeshRenderer.GetComponent<Renderer>().sharedMaterials)
            {
                if (mat)
                {
                    mat.SetTexture(playerPatchVariableName, avatarData.playerPatch);
                }
            }

            if (marsCoopActorProfileUpdater != null)
                marsCoopActorProfileUpdater.CmdApplyPatch(playerPatchVariableName, avatarData.playerPatch);
            else
                if (onPlayerRefferenceSet != null)
            {
                onPlayerRefferenceSet.OnEventRaised += CoopApplyPatch;
                ExecuteAfter.Delay(10, () => { onPlayerRefferenceSet.OnEventRaised -= CoopApplyPatch; });
            }
        }

        void CoopApplyPatch()
        {
            marsCoopActorProfileUpdater.CmdApplyPatch(playerPatchVariableName, avatarData.playerPatch);
            onPlayerRefferenceSet.OnEventRaised -= CoopApplyPatch;
        }
        protected void ApplyAge()
        {
            faceChanger.UpdateAge(avatarData.playerAgeIndex, avatarData.playerAvatarSex);
        }

        /// <summary>
        /// Skipped entirely, sync included, when currentBody is null. Values above 100 drive blend
        /// shape 0 and others drive shape 1. For 130, shape 0 gets 30 and shape 1 gets 0. For 70,
        /// shape 0 gets 0 and shape 1 gets 30. For 100, both get 0. currentBody must carry a
        /// SkinnedMeshRenderer.
        /// </summary>
        protected void ApplyPhysique()
        {
            if (currentBody == null) return;

            int physique = avatarData.playerPhysiqueIndex;
            if (marsCoopActorProfileUpdater != null)
                marsCoopActorProfileUpdater.CmdSetPhysics(physique);
            else
                if (onPlayerRefferenceSet != null)
            {
                onPlayerRefferenceSet.OnEventRaised += CoopSetPhysics;
                ExecuteAfter.Delay(10, () => { onPlayerRefferenceSet.OnEventRaised -= CoopSetPhysics; });
            }

            SkinnedMeshRenderer skinnedMeshRenderer = currentBody.GetComponent<SkinnedMeshRenderer>();
            if (physique > 100)
            {
                skinnedMeshRenderer.SetBlendShapeWeight(0, physique - 100f);
                skinnedMeshRenderer.SetBlendShapeWeight(1, 0);
            }
            else
            {
                skinnedMeshRenderer.SetBlendShapeWeight(0, 0);
                skinnedMeshRenderer.SetBlendShapeWeight(1, 100f - physique);
            }
        }

        void CoopSetPhysics()
        {
            marsCoopActorProfileUpdater.CmdSetPhysics(avatarData.playerPhysiqueIndex);
            onPlayerRefferenceSet.OnEventRaised -= CoopSetPhysics;
        }

        /// <summary>
        /// Requires currentSuitProfileHelper, set by CopyBoneListIfNeeded earlier in
        /// ApplyProfileData. Mesh and materials come from the helper's renderer for the saved sex.
        /// The albedo then goes on every non-null material, and when the helper has no Albedo the
        /// materials keep their own.
        /// </summary>
        protected void ApplySuitTexture()
        {
            sourceskinnedMeshRenderer.sharedMesh = currentSuitProfileHelper.GetRenderer(avatarData.playerAvatarSex).sharedMesh;
            sourceskinnedMeshRenderer.sharedMaterials = currentSuitProfileHelper.GetRenderer(avatarData.playerAvatarSex).sharedMaterials;

            foreach (var material in sourceskinnedMeshRenderer.sharedMaterials)
            {
                if (material == null || currentSuitProfileHelper.Albedo == null) continue;

                material.SetTexture(playerSuitVariableName, currentSuitProfileHelper.Albedo);
            }

            SuitProfile profile = (SuitProfile)avatarData.playerSuit;
            if (marsCoopActorProfileUpdater != null)
                marsCoopActorProfileUpdater.CmdSetSuitTexture(avaiableSuits.IndexOf(avaiableSuits.Where(s => s.SuitProfile == profile).Single()), avatarData.playerAvatarSex, playerSuitVariableName);
            else
                if (onPlayerRefferenceSet != null)
            {
                onPlayerRefferenceSet.OnEventRaised += CoopSetSuitTexture;
                ExecuteAfter.Delay(10, () => { onPlayerRefferenceSet.OnEventRaised -= CoopSetSuitTexture; });
            }


            // A suit with its own backpack material hides the separate backpack renderer;
            // otherwise the renderer is shown and the default material is used. The renderer
            // toggle happens before the early return, so it applies even without a
            // GameControllerSecond instance. Only the GUI material assignment is skipped then.
            if (currentSuitProfileHelper.GetBackpackMaterial())
            {
                backpack.enabled = false;
                if (!GameControllerSecond.Instance) return;
                GameControllerSecond.backpackGUI.backpackMaterial = currentSuitProfileHelper.GetBackpackMaterial();
            }
            else
            {
                backpack.enabled = true;
                if (!GameControllerSecond.Instance) return;
                GameControllerSecond.backpackGUI.backpackMaterial = defaultBackpackMaterial;
            }
        }

        /// <summary>
        /// Resolves the suit index from avatarData at fire time, the same way ApplySuitTexture
        /// does.
        /// </summary>
        void CoopSetSuitTexture()
        {
            SuitProfile profile = (SuitProfile)avatarData.playerSuit;
            marsCoopActorProfileUpdater.CmdSetSuitTexture(avaiableSuits.IndexOf(avaiableSuits.Where(s => s.SuitProfile == profile).Single()), avatarData.playerAvatarSex, playerSuitVariableName);
            onPlayerRefferenceSet.OnEventRaised -= CoopSetSuitTexture;
        }


        /// <summary>
        /// Runs after the first OnEnable, so the profile has usually been applied once already.
        /// headShadowUpdater receives this component for its own use.
        /// </summary>
        private void Start()
        {
            SetFaceChangerComponent();
            if (headShadowUpdater != null)
                headShadowUpdater.Init(this);
        }

        /// <summary>
        /// The hidden copies must exist before TryUpdatePlayerAvatarData, because the bone rebuild
        /// reads them. The static event subscriptions here are removed in OnDisable, so repeated
        /// enable and disable cycles do not stack handlers.
        /// </summary>
        protected virtual void OnEnable()
        {
            CreateSourceSkinnedMeshRendererCopy();
            TryUpdatePlayerAvatarData();
            Evlemex.OccupyMars.GameSettings.Graphics.OnAlwaysRenderEnviromentChanged += OnAlwaysRenderEnvironmentGraphicsSettingChanged;
            CameraTypeToggler.OnCameraChange += OnCameraChanged;
            UpdateHeadAndHelmet();
        }

        /// <summary>
        /// The body source is picked by the sex in the stored profile at the first call: Male
        /// clones sourceskinnedMeshRenderer, and any other value clones
        /// sourceskinnedMeshRendererFemale. Each clone is parented under this transform and
        /// deactivated so it never renders. A helmet-only clone is made only when a helmet-only
        /// source is assigned.
        /// </summary>
        public void CreateSourceSkinnedMeshRendererCopy()
        {
            if (sourceDataCreated)
                return;

            if (PlayerProfileDataLoader.GetPlayerProfileData().playerAvatarSex == PlayerAvatarSex.Male)
            {
                sourceskinnedMeshRendererCopy = Instantiate(sourceskinnedMeshRenderer, transform);
                sourceskinnedMeshRendererCopy.gameObject.SetActive(false);
                sourceskinnedMeshRendererCopy.rootBone = originalRootBone;
            }
            else
            {
                sourceskinnedMeshRendererCopy = Instantiate(sourceskinnedMeshRendererFemale, transform);
                sourceskinnedMeshRendererCopy.gameObject.SetActive(false);
                sourceskinnedMeshRendererCopy.rootBone = originalRootBone;
            }

            sourceskinnedMeshRendererCopyHelmet = Instantiate(sourceskinnedMeshRendererHelmet, transform);
            sourceskinnedMeshRendererCopyHelmet.gameObject.SetActive(false);
            sourceskinnedMeshRendererCopyHelmet.rootBone = originalRootBone;
            if (sourceskinnedMeshRendererHelmetOnly != null)
            {
                sourceskinnedMeshRendererCopyHelmetOnly = Instantiate(sourceskinnedMeshRendererHelmetOnly, transform);
                sourceskinnedMeshRendererCopyHelmetOnly.gameObject.SetActive(false);
                sourceskinnedMeshRendererCopyHelmetOnly.rootBone = originalRootBone;
            }
            sourceDataCreated = true;
        }

        /// <summary>
        /// The Graphics and CameraTypeToggler events are static, so without unsubscribing they
        /// would keep calling into a disabled or destroyed component.
        /// </summary>
        private void OnDisable()
        {
            Evlemex.OccupyMars.GameSettings.Graphics.OnAlwaysRenderEnviromentChanged -= OnAlwaysRenderEnvironmentGraphicsSettingChanged;
            CameraTypeToggler.OnCameraChange -= OnCameraChanged;
        }

        void SetFaceChangerComponent()
        {
            if (faceChanger == null)
                faceChanger = GetComponent<FacePartsChanger>();
        }
        void OnAlwaysRenderEnvironmentGraphicsSettingChanged(bool alwaysRender)
        {
            UpdateHeadAndHelmet();
        }

        /// <summary>
        /// The camera type argument is ignored; UpdateHeadAndHelmet reads the current type itself.
        /// </summary>
        void OnCameraChanged(CameraTypeToggler.CameraType _typ)
        {
            UpdateHeadAndHelmet();
        }

        /// <summary>
        /// Any exception thrown while reading cameraTypeToggler counts as no toggler. In
        /// first-person view the head is hidden and the method returns before any helmet or face
        /// handling. Otherwise the helmet state is true when no GameControllerSecond instance
        /// exists, and a non-null override always wins. With a helmet and the environment always
        /// rendered, face parts show through transparent glass. With a helmet and without that
        /// setting, the glass is opaque and face parts show only while hair is being adjusted
        /// smoothly.
        /// </summary>
        public void UpdateHeadAndHelmet(bool? overridedPlayerHasHelmetValue = null)
        {
            bool exists = false;
            try { exists = GameControllerSecond.cameraTypeToggler != null; }
            catch { }

            if (exists && GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.FPP)
            {
                if (headParent)
                {
                    headParent.SetActive(false);

                    if (marsCoopActorProfileUpdater != null)
                        marsCoopActorProfileUpdater.CmdToggleHeadParent(false);
                }
                return;
            }
            else if (headParent)
            {
                headParent.SetActive(true);

                if (marsCoopActorProfileUpdater != null)
                    marsCoopActorProfileUpdater.CmdToggleHeadParent(true);
            }

            bool playerHasHelmet = GameControllerSecond.Instance == null || GameControllerSecond.Instance.PlayerHasHelmet;

            if (overridedPlayerHasHelmetValue != null)
                playerHasHelmet = overridedPlayerHasHelmetValue.Value;

            if (playerHasHelmet)
            {
                if (!faceChanger.IsAdjustingHairSmoothly)
                    faceChanger.AdjustHairInHelmet();
                if (Values.Graphics.ALWAYS_RENDER_ENVIROMENT)
                {
                    faceChanger.ToggleDisplayFaceParts(true, 0f, faceChanger.IsAdjustingHairSmoothly);
                    foreach (var helmetGlassRenderer in helmetGlassRenderers)
                    {
                        helmetGlassRenderer.material = helmetTransparentMaterial;
                    }

                    if (!faceChanger.IsAdjustingHairSmoothly)
                        faceChanger.changeBalaclavaStateIfItExists(true);
                }
                else
                {
                    faceChanger.ToggleDisplayFaceParts(faceChanger.IsAdjustingHairSmoothly, 0f, faceChanger.IsAdjustingHairSmoothly);
                    foreach (var helmetGlassRenderer in helmetGlassRenderers)
                    {
                        helmetGlassRenderer.material = helmetNonTransparentMaterial;
                    }
                }
            }
            else
            {
                // Without a helmet, face parts are always shown. Hair is reset and the balaclava
                // turned off only when no smooth hair adjustment is running, so an adjustment in
                // progress is not interrupted.
                faceChanger.ToggleDisplayFaceParts(true, 0f, faceChanger.IsAdjustingHairSmoothly);
                if (!faceChanger.IsAdjustingHairSmoothly)
                {
                    faceChanger.AdjustHair();
                    faceChanger.changeBalaclavaStateIfItExists(false);
                }
            }
        }

        /// <summary>
        /// Shows or hides the head and mirrors that to the co-op updater. The helmet glass object
        /// follows the same value, but only when the current suit helper has glass.
        /// currentSuitProfileHelper must be non-null here.
        /// </summary>
        public void ToggleHeadParent(bool value)
        {
            if (headParent)
            {
                headParent.SetActive(value);

                if (marsCoopActorProfileUpdater != null)
                    marsCoopActorProfileUpdater.CmdToggleHeadParent(value);
            }

            if (currentSuitProfileHelper.GetHelmetGlass() != null)
                sourceskinnedMeshRendererHelmetGlass.SetActive(value);
        }

        /// <summary>
        /// The body is rebuilt with the sex-specific suit renderer, and the helmet and optional
        /// helmet-only renderers with the suit's helmet. Each call also sets
        /// currentSuitProfileHelper again.
        /// </summary>
        public void CopyBoneList(SuitProfile profile)
        {
            GenerateRenderers(profile, sourceskinnedMeshRenderer, sourceskinnedMeshRendererCopy, false);
            GenerateRenderers(profile, sourceskinnedMeshRendererHelmet, sourceskinnedMeshRendererCopyHelmet, true);
            if (sourceskinnedMeshRendererHelmetOnly != null)
                GenerateRenderers(profile, sourceskinnedMeshRendererHelmetOnly, sourceskinnedMeshRendererCopyHelmetOnly, true);
        }

        /// <summary>
        /// Resets the live renderer from its hidden copy first, so name matching starts from the
        /// unswapped skeleton rather than a previous suit. It then instantiates the suit template
        /// as a temporary child and maps each template bone by name onto the live skeleton's bones.
        /// Finally it copies the result back and destroys the temporary object.
        /// </summary>
        void GenerateRenderers(SuitProfile profile, SkinnedMeshRenderer skinnedMeshRendererSource, SkinnedMeshRenderer skinnedMeshRendererSourceCopy, bool useHelmet)
        {
            skinnedMeshRendererSource.bones = skinnedMeshRendererSourceCopy.bones;
            skinnedMeshRendererSource.sharedMesh = skinnedMeshRendererSourceCopy.sharedMesh;
            skinnedMeshRendererSource.sharedMaterials = skinnedMeshRendererSourceCopy.sharedMaterials;
            // This is where currentSuitProfileHelper gets set. That makes CopyBoneListIfNeeded
            // skip the rebuild until the saved suit or sex changes.
            currentSuitProfileHelper = GetProperHelper(profile);

            // When the profile has no helper, the entry at index 2 of avaiableSuits is used, so
            // the list needs at least three entries in that case.
            if (currentSuitProfileHelper == null)
                currentSuitProfileHelper = avaiableSuits[2];

            SkinnedMeshRenderer otherRenderer;
            if (useHelmet)
                otherRenderer = Instantiate(currentSuitProfileHelper.GetHelmet(), transform);
            else
                otherRenderer = Instantiate(currentSuitProfileHelper.GetRenderer(avatarData.playerAvatarSex), transform);

            if (otherRenderer == null) return;

            // If two skeleton bones share a name, the later one in the bones array wins.
            var boneMap = new Dictionary<string, Transform>();
            foreach (var bone in skinnedMeshRendererSource.bones)
                boneMap[bone.gameObject.name] = bone;

            var skin = otherRenderer;
            var newBones = new Transform[skin.bones.Length];

            // Bones are remapped only when the template's mesh differs from the copy's; otherwise
            // the copy's bone array is reused as-is. For a live skeleton with bones A, B and a
            // template whose bones are listed B, A, newBones becomes the live B then the live A. A
            // template bone with no match stays null and is logged.
            if (otherRenderer.sharedMesh != skinnedMeshRendererSourceCopy.sharedMesh)
            {
                try
                {
                    for (var i = 0; i < skin.bones.Length; ++i)
                    {
                        var bone = skin.bones[i].gameObject;
                        if (!boneMap.TryGetValue(bone.name, out newBones[i]))
                        {
                            Debug.Log("Unable to map bone \"" + bone.name + "\" to target skeleton.");
                        }
                    }
                }
                catch
                {
                    // On an exception the method returns with the live renderer still reset to the
                    // copy's bones, mesh and materials.
                    Debug.LogError("Bones error");
                    return;
                }
                skin.bones = newBones;
            }
            else
            {
                skin.bones = skinnedMeshRendererSourceCopy.bones;
            }

            // The root bone is looked up by name under the live renderer; when that yields null,
            // the live renderer's own root bone is kept.
            otherRenderer.rootBone = FindDeepChild(skinnedMeshRendererSource.transform, otherRenderer.rootBone.name);
            if (otherRenderer.rootBone == null)
                otherRenderer.rootBone = skinnedMeshRendererSource.rootBone;

            skinnedMeshRendererSource.bones = otherRenderer.bones;
            skinnedMeshRendererSource.sharedMesh = otherRenderer.sharedMesh;
            skinnedMeshRendererSource.sharedMaterials = otherRenderer.sharedMaterials;

            // DestroyImmediate removes the temporary template at once instead of at the end of the
            // frame, so it never appears as a second skinned renderer.
            DestroyImmediate(otherRenderer.gameObject);
        }

        /// <summary>
        /// Returns the first helper whose SuitProfile matches, or null when none does. Unlike the
        /// Single() lookups, a duplicate entry does not throw here.
        /// </summary>
        public SuitProfileHelper GetProperHelper(SuitProfile profile)
        {
            foreach (var item in avaiableSuits)
            {
                if (item.SuitProfile == profile)
                    return item;
            }
            return null;
        }

        public bool CanWearKickstarterHead()
        {
            return faceChanger.CanWearKickstarterHead();
        }

        /// <summary>
        /// Once set, later Apply steps call it directly instead of deferring. Handlers already
        /// subscribed to onPlayerRefferenceSet still fire and use this instance.
        /// </summary>
        public void SetProfileSynchronization(MarsCoopActorProfileUpdater sync)
        {
            marsCoopActorProfileUpdater = sync;
        }

        /// <summary>
        /// Needs avatarData for the sex, so it must not be called before a profile has been loaded
        /// or saved.
        /// </summary>
        public SkinnedMeshRenderer GetCurrentFace()
        {
            return faceChanger.GetCurrentSkin(avatarData.playerAvatarSex);
        }

        public SkinnedMeshRenderer GetCurrentHair()
        {
            var toReturn = faceChanger.GetCurrentHair();
            return toReturn;
        }

        public SkinnedMeshRenderer GetCurrentBeard()
        {
            return faceChanger.GetCurrentBeard();
        }

        public SkinnedMeshRenderer GetCurrentLongBeard()
        {
            return faceChanger.GetCurrentLongBeard();
        }

    }
}
