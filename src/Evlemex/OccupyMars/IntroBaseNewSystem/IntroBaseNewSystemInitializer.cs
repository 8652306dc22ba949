/*
 * Runs the intro base sequence from the opening cutscene to the player standing up from the chair.
 * Start caches the cutscene animators and the first-person camera, then briefly mutes sound; with
 * startFromScene it skips the cutscene and finishes the presentation at once. Otherwise
 * PrepereIntroBasePresentation hides the player and HUD and plays the timeline, and
 * FinishIntroBasePresentation restores them, gives starting items and calls StartTutorial. From
 * there SetPlayerSitting, PhysicsCoroutine, the camera blend callback OnBlendFinished,
 * AllowPlayerToGetUp and TurnOffPlayerSitting run in that order. The flags sit, allowedToGetUp,
 * tutorialActive and afterPhysicsCoroutineBlend carry state between these steps.
 */
using System.Collections;
using System;
using UltimateSurvival;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.QuestSystem;
using UnityEngine;
using System.Collections.Generic;
using UniStorm;
using Evlemex.OccupyMars.UI.Notification;
using Utils;
using Evlemex.OccupyMars.BuildingRoomSystem.Tools;
using Evlemex.DevConsole;
using Evlemex.OccupyMars.UI.Tips;
using UnityEngine.Playables;
using KeyBlocker = Utils.KeyBlocker;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.IntroBaseNewSystem
{
	[Cheatable]
	public class IntroBaseNewSystemInitializer : MonoSingleton<IntroBaseNewSystemInitializer>, ICameraBlend
	{
		[SerializeField] private Transform startPlayerPosition;
		[SerializeField] private Transform chairTransform;
		[SerializeField] private MeshCollider chairCollider;
		[SerializeField] private BuildingRoomCreator buildingRoomCreator;
		[SerializeField] private IntroBaseElectricityAndSubstance introBaseElectricityAndSubstance;
		[SerializeField] private TutorialSelectPanel tutorialSelectPanel;
		[SerializeField] public Monitor2 monitor2;
		[SerializeField] private PlayableDirector introBasePresentationTimeline;

		/// <summary>
		/// Filled once in Start from the timeline's children. It is enabled only while the
		/// presentation plays.
		/// </summary>
		private List<Animator> cutsceneAnimators = new();

		[SerializeField] private List<GameObject> postProcess;
		[SerializeField] private GameObject cameraCutscenes;
		[SerializeField] private List<GameObject> introObjectsToEnable;
		[SerializeField] private List<GameObject> introObjectsToDisable;

		[SerializeField] private MusicPlayer introMusicPlayer;
		[SerializeField] private MusicPlayer hudMusicPlayer;
    
		/// <summary>
		/// True from StartTutorial until OnTutorialPanelsFinish. While it is set, OnBlendFinished
		/// does not let the player stand up.
		/// </summary>
		private bool tutorialActive;
		public Transform StartPlayerPosition => startPlayerPosition;
		public bool CompletedFirstTutorial { get; private set; }
		public bool TutorialActive => tutorialActive;

		private GameObject FPPCamera;
		[SerializeField] AudioSource tvAudioSource;

		/// <summary>
		/// When set, Start places the player and builds the base without the cutscene, and OnEnable
		/// skips the touchscreen subscription.
		/// </summary>
		[SerializeField] bool startFromScene;
		private bool completedSecondTutorial;
		public bool CompletedSecondTutorial { get => completedSecondTutorial; set => completedSecondTutorial = value; }

		/// <summary>
		/// Set by SetPlayerSitting and cleared by TurnOffPlayerSitting. WaitForPlayerToGetUp keeps
		/// polling only while it is true.
		/// </summary>
		private bool sit;
		/// <summary>
		/// Guards AllowPlayerToGetUp so that only one WaitForPlayerToGetUp loop runs and the
		/// PauseMenu key is blocked only once. Clearing it ends that loop.
		/// </summary>
		private bool allowedToGetUp;
		
		void Start()
		{
			// Passing true also collects animators on inactive child objects, so every animator
			// under the timeline is disabled until the presentation starts.
			cutsceneAnimators.AddRange(introBasePresentationTimeline.transform.GetComponentsInChildren<Animator>(true));
			ChangeAnimatorsEnableStatus(false);

			// FPPCamera is cached here and is later switched off and on by the presentation
			// methods, so Start must run before them.
			FPPCamera = GameController.LocalPlayer.GetComponent<CameraTypeToggler>().FPPCamera;

			StartCoroutine(ResetAudioSources());

			if (startFromScene)
			{
				cameraCutscenes.gameObject.SetActive(false);
				GameController.LocalPlayer.transform.position = startPlayerPosition.position;
				GameController.LocalPlayer.transform.rotation = startPlayerPosition.rotation;
				//build basic structure
				buildingRoomCreator.InitOnPlay();
				FinishIntroBasePresentation();
				// This comes after FinishIntroBasePresentation because that method sets the same
				// flag to true.
				GameController.LocalPlayer.GetComponent<PlayerInputHandler>().IsDuringTutorialMenu = false;
			}
		}

		private void OnEnable()
		{
			if (startFromScene)
				return;
			// Only the scene started through the cutscene listens for touchscreen exits. OnDisable
			// mirrors this check so that it removes exactly what was added.
			Touchscreen.Instance.OnTouchscreenExited += DisableCharacterController;
		}

		private void OnDisable()
		{
			if (startFromScene)
				return;
			// The touchscreen singleton may already be gone when this object is disabled, so it is
			// checked before unsubscribing.
			if (Touchscreen.Instance)
				Touchscreen.Instance.OnTouchscreenExited -= DisableCharacterController;
		}

		/// <summary>
		/// InitBase builds the base for a new game and InitBaseLoad builds it for a loaded game.
		/// Both go through buildingRoomCreator.
		/// </summary>
		public void InitBase()
		{
			Debug.LogError("INITBASE");

			buildingRoomCreator.InitOnPlay();
		}

		public void InitBaseLoad()
		{
			Debug.LogError("INITBASELOAD");

			buildingRoomCreator.InitOnPlayLoad();
		}

		public void PrepereIntroBasePresentation()
		{
			ChangeAnimatorsEnableStatus(true);
			PlayerActivator.instance.DeactivatePlayer();
			GameControllerSecond.controllerGUI.SetCroshairVisible(false);
			GameControllerSecond.controllerGUI.SetPanelControlsVisible(false);
			// The world camera's listener stays off during the cutscene and is switched back on in
			// both Finish methods.
			GameController.WorldCamera.GetComponent<AudioListener>().enabled = false;
			PostProcessActiveState(true);
			
			// Stops the sound manager's running coroutines and the background music.
			// FinishIntroBasePresentation restarts the music.
			SoundManager.Instance.StopAllCoroutines();
			SoundManager.Instance.background = false;
			SoundManager.Instance.musicAudio.Stop();

			FPPCamera.SetActive(false);

			// Saving and loading stay blocked from here until TurnOffPlayerSitting unblocks them
			// once the player stands up.
			DataManager.Instance.BlockCanSaveLoad();

			PlayIntroBasePresentation();
		}

		public void PlayIntroBasePresentation()
		{
			// A skip press calls FinishIntroBasePresentation directly. Finish then deinitialises
			// the skip handler.
			GameControllerSecond.CutscenesDirectors.skipCutscene.Init(FinishIntroBasePresentation);
			GameControllerSecond.helmetGUI.AssignTranslucentImageSource();


			cameraCutscenes.SetActive(true);
			introBasePresentationTimeline.Play();
			StartCoroutine(WaitForFinishTimeline());
		}

		private IEnumerator WaitForFinishTimeline()
		{
			// The presentation ends about 3.25 s before the timeline does. For example, with a
			// duration of 40 and a time of 36.8 the gap is 3.2, so the loop exits.
			while (Math.Abs(introBasePresentationTimeline.duration - introBasePresentationTimeline.time) > 3.25)
			{
				yield return null;
			}

			FinishIntroBasePresentation();
		}

		public void FinishIntroBasePresentation()
		{
			// Marks the player as being in the tutorial menu. The startFromScene path in Start
			// sets this back to false afterwards.
			GameController.LocalPlayer.GetComponent<PlayerInputHandler>().IsDuringTutorialMenu = true;
			GameController.WorldCamera.GetComponent<AudioListener>().enabled = true;
			GameControllerSecond.CutscenesDirectors.skipCutscene.Deinit();
			GameControllerSecond.CutscenesDirectors.ReturnAfterIntro();
			
			
			MovmentInfo.Instance.ControlsInformation.Toggle(false);
			PostProcessActiveState(false);
			GameControllerSecond.TargetManager.Clear();
			cameraCutscenes.SetActive(false);
			GameControllerSecond.unistorm.updateFromForce(7, 39);
			SoundManager.Instance.background = true;
			SoundManager.Instance.musicAudio.Play();
			// Null entries in both object lists are skipped, so missing scene references do not
			// stop the rest of the finish.
			foreach (var item in introObjectsToEnable)
			{
				if (item != null)
					item.SetActive(true);
			}
			foreach (var item in introObjectsToDisable)
			{
				if (item != null)
					item.SetActive(false);
			}
			if(tvAudioSource)
				tvAudioSource.mute = false;

			introBasePresentationTimeline.gameObject.SetActive(false);

			// Scenes started with startFromScene skip the chair tutorial.
			if (!startFromScene)
				StartTutorial();

			GameControllerSecond.Achievements.ForceUnlockAchievement(Achievement.NEW_ACHIEVEMENT_OCCUPY_MARS);

			GameControllerSecond.controllerGUI.SetCroshairVisible(true);
			GameControllerSecond.controllerGUI.SetPanelControlsVisible(true);
			FPPCamera.SetActive(true);

			// The first oxygen bottle has its Durability set to its default and goes into the tank
			// slot. The second is set to 0 and goes into the main inventory. Each changed property
			// is written back with SetValue.
			ItemDatabase _itemDB = InventoryController.Instance.Database;
			_itemDB.FindItemByName("Oxygen Bottle", out var _itemData);
			var _item = new SavableItem(_itemData);
			ItemProperty.Float _durability = _item.GetPropertyValue("Durability").Float;
			_durability.Current = _durability.Default;
			_item.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, _durability);
			InventoryController.Instance.OxygenTankItemContainer.TryAddItem(_item);

			_itemDB.FindItemByName("Oxygen Bottle", out _itemData);
			var _item2 = new SavableItem(_itemData);
			ItemProperty.Float _durability2 = _item2.GetPropertyValue("Durability").Float;
			_durability2.Current = 0;
			_item2.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, _durability2);
			InventoryController.Instance.mainInventory.TryAddItem(_item2);

			// The battery, water and helmet are each added as one item from their database entry.
			_itemDB.FindItemByName("SuitBattery", out _itemData);
			InventoryController.Instance.BatteryItemContainer.TryAddItem(_itemData, 1, out _);

			_itemDB.FindItemByName("Water Bottle", out _itemData);
			InventoryController.Instance.WaterItemContainer.TryAddItem(_itemData, 1, out _);

			_itemDB.FindItemByName("Basic Space Helmet", out _itemData);
			InventoryController.Instance.HelmetItemContainer.TryAddItem(_itemData, 1, out _);

			// Hides the interior of every room in every building, skipping null buildings.
			foreach (var building in GameControllerSecond.Instance.allBuildings)
			{
				if (building == null)
					continue;
				foreach (var room in building.Rooms)
				{
					room.SetActiveRoomInterior(false);
				}
			}

			ChangeAnimatorsEnableStatus(false);
		}

		/// <summary>
		/// Variant used for a loaded game. It restores the camera, sound and objects as Finish
		/// does, but gives no items, starts no tutorial, and marks both tutorials as completed.
		/// </summary>
		public void FinishIntroBasePresentationAfterLoad()
		{
			GameController.WorldCamera.GetComponent<AudioListener>().enabled = true;
			GameControllerSecond.CutscenesDirectors.skipCutscene.Deinit();
			GameControllerSecond.CutscenesDirectors.ReturnAfterIntro();
			PlayerActivator.instance.ActivatePlayer();
			PostProcessActiveState(false);
			cameraCutscenes.SetActive(false);
			SoundManager.Instance.background = true;
			SoundManager.Instance.musicAudio.Play();
			foreach (var item in introObjectsToEnable)
			{
				if (item != null)
					item.SetActive(true);
			}
			foreach (var item in introObjectsToDisable)
			{
				if (item != null)
					item.SetActive(false);
			}
			if (tvAudioSource)
				tvAudioSource.mute = false;
			introBasePresentationTimeline.gameObject.SetActive(false);
			ChangeAnimatorsEnableStatus(false);
			GameControllerSecond.controllerGUI.SetCroshairVisible(true);
			CompletedFirstTutorial = true;
			CompletedSecondTutorial = true;

			// Passing null as the callback target means OnBlendFinished is not called after this
			// blend.
			CameraBlend.instance.Init(false, null, Values.UtilsValues.CAMERA_BLEND_DURATION);
		}



		[ContextMenu("StartTutorial")]
		public void StartTutorial()
		{
			if (tvAudioSource)
				tvAudioSource.mute = false;
			monitor2.canvasToSwitchDisable.SetActive(false);
			tutorialActive = true;
			tutorialSelectPanel.ToggleCollider(false);

			SetPlayerSitting(true);
		}

		/// <summary>
		/// Locks inputs and the hotbar, freezes the time flow, forces first-person view and resets
		/// the player's stats, then hands off to PhysicsCoroutine. The startTutorial value only
		/// decides what that coroutine does after its wait.
		/// </summary>
		public void SetPlayerSitting(bool startTutorial = false)
		{
			sit = true;
			GameControllerSecond.Instance.playerInputHandler.BlockInputs = true;
			GameControllerSecond.Instance.playerInputHandler.BlockHotbar = true;
			tutorialSelectPanel.ToggleCollider(false);

			GameControllerSecond.unistorm.updateFromForce(7, 39);
			GameControllerSecond.unistorm.TimeFlow = UniStormSystem.EnableFeature.Disabled;

			BlockSittingKeys();
			
			GameController.LocalPlayer.GetComponent<PlayerData>().StartGame();
			PlayerActivator.instance.ActivatePlayer();
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
			// Movement is enabled at this point and then turned off by PhysicsCoroutine after its
			// 2 s wait.
			ToggleMovement(true);
			
			if (GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
				GameControllerSecond.cameraTypeToggler.ChangeCameraForce();
			SetStartPosition();
			MouseLook.Instance.SetSittingAngleLimits(new Vector2(0f, 0f), new Vector2(135f, 135f));
			MouseLook.Instance.isSitting = true;
			MouseLook.Instance.limitX = true;
			ToggleChairCollider(false);
			StartCoroutine(PhysicsCoroutine(startTutorial));
			ModifyPlayerConditions();
		}

		/// <summary>
		/// The delay argument is not forwarded to WaitForPlayerToGetUp, so that coroutine uses its
		/// own default. Calling with false sets allowedToGetUp to false, which ends a running wait
		/// loop on its next frame.
		/// </summary>
		public void AllowPlayerToGetUp(bool allow, float delay = 0)
		{
			if (allow && !allowedToGetUp)
			{
				// PauseMenu is blocked so that pressing Escape stands the player up instead of
				// opening the menu. The loop below removes the block when it ends.
				GameControllerSecond.Instance.playerInputHandler.KeyBlocker.AddBlockedKey(new KeyBlocker.BlockedKey("PauseMenu"));
				allowedToGetUp = true;
				StartCoroutine(WaitForPlayerToGetUp());
			}
			else
			{
				allowedToGetUp = false;
			}
		}

		private IEnumerator WaitForPlayerToGetUp(float delay = 0)
		{
			yield return new WaitForSeconds(delay);

			NotificationController.Instance.ShowMessage(Language.Get(KeyTranslation.PressESCAndStandUp));
			// The loop ends when the player stands up or is no longer allowed to, or when sit is
			// cleared elsewhere. The press is ignored while BlockInputs is set.
			while (allowedToGetUp && sit)
			{
				if (GameControllerSecond.RewiredInput.inputVarDefault.pauseMenuDown && !GameControllerSecond.Instance.playerInputHandler.BlockInputs)
				{
					TurnOffPlayerSitting();
					// TurnOffPlayerSitting already removes the PauseMenu block, so the loop exits
					// here without reaching the removal below.
					yield break;
				}
				yield return null;
			}
			GameControllerSecond.Instance.playerInputHandler.KeyBlocker.RemoveBlockedKey("PauseMenu");
		}

		/// <summary>
		/// Undoes SetPlayerSitting. It removes the blocked keys, moves the player back to the start
		/// position, re-enables movement and the chair collider, lifts the mouse-look limits and
		/// unblocks saving.
		/// </summary>
		public void TurnOffPlayerSitting()
		{
			sit = false;
			allowedToGetUp = false;
			PlayerAnimatorController.Instance.SetSit(false, 0);
			GameControllerSecond.Instance.playerInputHandler.BlockHotbar = false;
			GameControllerSecond.Instance.playerInputHandler.KeyBlocker.RemoveBlockedKey("Movement");
			GameControllerSecond.Instance.playerInputHandler.KeyBlocker.RemoveBlockedKey("Jump");
			GameControllerSecond.Instance.playerInputHandler.KeyBlocker.RemoveBlockedKey("Crouch");
			GameControllerSecond.Instance.playerInputHandler.KeyBlocker.RemoveBlockedKey("PauseMenu");
			GameControllerSecond.Instance.playerInputHandler.KeyBlocker.RemoveBlockedKey("Change Camera");
			GameControllerSecond.helmetGUI.GetComponent<TutorialHUD>().RemoveBlockedKeys();
			GameControllerSecond.unistorm.updateFromForce(7, 39);
			GameControllerSecond.unistorm.TimeFlow = UniStormSystem.EnableFeature.Disabled;
			GameController.LocalPlayer.transform.position = StartPlayerPosition.position;

			CameraBlend.instance.Init(false, null, Values.UtilsValues.CAMERA_BLEND_DURATION);
			GameControllerSecond.Instance.RaycastManager.enabled = true;
			PlayerAnimatorController.Instance.CCDrivenController.enabled = true;
			PlayerAnimatorController.Instance.CCDrivenController.m_Controller.enabled = true;
			ToggleMovement(true);
			GameController.LocalPlayer.GetComponent<PlayerData>().StartGame();
			PlayerActivator.instance.ActivatePlayer();
			DataManager.Instance.UnblockCanSaveLoad();
			// Unblocks saving and then records that unblocked state through
			// SaveLastStateOfCanSaveLoad.
			DataManager.Instance.SaveLastStateOfCanSaveLoad();

			ToggleChairCollider(true);
			MouseLook.Instance.limitX = false;
			MouseLook.Instance.isSitting = false;
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		}

		void BlockSittingKeys()
		{
			GameControllerSecond.Instance.playerInputHandler.KeyBlocker.AddBlockedKey(new KeyBlocker.BlockedKey("Jump"));
			GameControllerSecond.Instance.playerInputHandler.KeyBlocker.AddBlockedKey(new KeyBlocker.BlockedKey("Crouch"));
			GameControllerSecond.helmetGUI.GetComponent<TutorialHUD>().AddBlockedKeys();
			
			//we want this mechanics only for FPP
			if(GameControllerSecond.cameraTypeToggler.TPPCameraScript.gameObject.activeSelf)
				GameControllerSecond.cameraTypeToggler.changeCamera();
		}

		void ModifyPlayerConditions()
		{
			// Sets hours awake to 1 and energy to its maximum, then refreshes the helmet
			// temperature display.
			MonoSingleton<PlayerDayCycle>.Instance.HoursAwake = 1;
			MonoSingleton<PlayerAndSuitParams>.Instance.energy.Set(MonoSingleton<PlayerAndSuitParams>.Instance.maxEnergy);
			GameControllerSecond.helmetGUI.OnChanged_Temperature();
		}

		IEnumerator PhysicsCoroutine(bool startTutorial)
		{
			SetChairPosition();
			PlayerAnimatorController.Instance.SetSit(true, 3);
			PlayerAnimatorController.Instance.animator.Play("Chair3_Idle");
			// Passing this as the callback target makes OnBlendFinished run when the 3 s blend
			// ends. The flag set below marks that this blend is the one to act on.
			CameraBlend.instance.Init(false, this, 3f);
			afterPhysicsCoroutineBlend = true;
			yield return new WaitForSeconds(2f);
			GameControllerSecond.Instance.playerInputHandler.KeyBlocker.RemoveBlockedKey("Movement");
			// The player is snapped to the chair again below, after the character controller has
			// been turned off.
			ToggleMovement(false);
			if (startTutorial)
				MouseLook.Instance.SetSittingAngleLimits(Vector2.zero, new Vector2(135f, 135f));
			else
				MouseLook.Instance.SetSittingAngleLimits(new Vector2(-9f, 9f), new Vector2(105f, 165f));

			SetChairPosition();
			if (startTutorial)
			{
				tutorialSelectPanel.ToggleCollider(false);
				GameControllerSecond.Instance.RaycastManager.enabled = true;
				GameController.LocalPlayer.GetComponent<PlayerInputHandler>().BlockInputs = false;
				// Starts the tutorial HUD and its music, and shows a skip button that runs
				// SkipIntroTutorial.
				GameControllerSecond.helmetGUI.TutorialHUD.BeginTutorial();
				SoundManager.Instance.PlayPriorityMusic(SoundManager.Instance.musicAudio, SoundManager.Instance.musicClips, hudMusicPlayer);
				GameControllerSecond.Instance.TutorialMenuManager.ToggleSkipButton(true, SkipIntroTutorial);

			}

		}

		/// <summary>
		/// Set only by PhysicsCoroutine, so OnBlendFinished acts only for the chair blend and only
		/// once.
		/// </summary>
		private bool afterPhysicsCoroutineBlend = false;
		public void OnBlendFinished()
		{
			if (afterPhysicsCoroutineBlend)
			{
				tutorialSelectPanel.ToggleCollider(true);
				GameControllerSecond.Instance.RaycastManager.enabled = true;
				GameController.LocalPlayer.GetComponent<PlayerInputHandler>().BlockInputs = false;
				afterPhysicsCoroutineBlend = false;
				// The player may stand up only when no tutorial is active.
				AllowPlayerToGetUp(!tutorialActive, 0);
			}
		}

		[ContextMenu("StartPos")]
		public void SetStartPosition()
		{
			GameController.LocalPlayer.transform.position = startPlayerPosition.position;
			GameController.LocalPlayer.transform.rotation = startPlayerPosition.rotation;
		}

		[ContextMenu("ChairPos")]
		public void SetChairPosition()
		{
			GameController.LocalPlayer.transform.position = chairTransform.position;
			GameController.LocalPlayer.transform.rotation = chairTransform.rotation;
		}

		[ContextMenu("OnTutorialHudFinish")]
		public void OnTutorialHudFinish()
		{
			monitor2.canvasToSwitchDisable.SetActive(true);
			tutorialSelectPanel.BeginTutorial();
			tutorialSelectPanel.ToggleCollider(true);
			MovmentInfo.Instance.ControlsInformation.Toggle(true);
			hudMusicPlayer.MusicFinished();
			MouseLook.Instance.SetSittingAngleLimits(new Vector2(-9f, 9f), new Vector2(105f, 165f));
			MonoSingleton<QuestController>.Instance.StartFreeplay();
		}

		public void OnTutorialPanelsFinish()
		{
			// Time starts flowing again, and clearing tutorialActive lets a later
			// AllowPlayerToGetUp call let the player stand up.
			GameControllerSecond.unistorm.TimeFlow = UniStormSystem.EnableFeature.Enabled;
			GameControllerSecond.unistorm.updateFromForce(7, 39);
			tutorialActive = false;
		}

		public void CompleteFirstTutorial()
		{
			CompletedFirstTutorial = true;
		}

		void ToggleChairCollider(bool value)
		{
			chairCollider.enabled = value;
		}

		void ToggleMovement(bool value)
		{
			PlayerAnimatorController.Instance.CCDrivenController.enabled = value;
			PlayerAnimatorController.Instance.CCDrivenController.m_Controller.enabled = value;
		}

		public void PostProcessActiveState(bool isActive)
		{
			foreach (var item in postProcess)
			{
				item.SetActive(isActive);
			}
		}

		public void OnEndIntro()
		{
			// Writes the campaign-finished mark through the prefs manager and through an ES2 save,
			// then flushes PlayerPrefs.
			DataManager.Instance.PlayerPrefsManager.SetCampaignFinished();
			ES2.Save(true, "playerProfile?tag=campaignFinished");
			PlayerPrefs.Save();
		}

		[Cheat("Skips tutorial AFTER intro")]
		void SkipIntroTutorial()
		{
			GameControllerSecond.helmetGUI.TutorialHUD.StopTutorial();
			OnTutorialHudFinish();
			MonoSingleton<TargetManager>.Instance?.TutorialTarget?.SetActive(false);
			(MonoSingleton<QuestController>.Instance.questReferenceGetterHub as QuestReferenceGetterHub).questReferenceGetterRocket.FinishFirstTutorial();
			(MonoSingleton<QuestController>.Instance.questReferenceGetterHub as QuestReferenceGetterHub).questReferenceGetterRocket.FinishSecondTutorial();
			OnTutorialPanelsFinish();
			AllowPlayerToGetUp(true);
			CompleteFirstTutorial();
			tutorialSelectPanel.EnableAllButtons();
			tutorialSelectPanel.DisableButtonsHighlighting();

			monitor2.canvasToSwitchDisable.GetComponent<SpriteRenderer>().enabled = true;
		}

		void DisableCharacterController()
		{
			// Stops movement when the touchscreen is exited, except after the first tutorial or
			// while the tips controller is in its tutorial.
			if (CompletedFirstTutorial)
				return;
			if (MonoSingleton<TipsController>.Instance.inTutorial)
				return;
			ToggleMovement(false);
		}

		public void HideMapIcons()
		{
			GameControllerSecond.Instance.HideAllBuildingIcons();
		}

		public void ShowMapIcons()
		{
			GameControllerSecond.Instance.ShowAllBuildingIcons();
		}

		public IEnumerator ResetAudioSources()
		{
			// Keeps sound muted for the first 1.5 s, then unmutes it.
			SoundManager.Instance.Mute();
			yield return new WaitForSeconds(1.5f);
			SoundManager.Instance.UnMute(false);

			StopCoroutine(ResetAudioSources());
		}

		void ChangeAnimatorsEnableStatus(bool status)
		{
			// Enables or disables every cached cutscene animator.
			foreach (var animator in cutsceneAnimators)
			{
				animator.enabled = status;
			}
		}
	}
}
