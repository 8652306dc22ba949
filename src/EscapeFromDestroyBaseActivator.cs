/*
 * Runs the escape cutscene timeline and hands control of the player, camera, sound and HUD to it
 * and back. Start collects every child Animator and disables it, registers this instance with the
 * cutscene directors, records the scene's fog density and caches the player's first-person camera.
 * PlayEscapeCutscene enables the animators, stops weather, switches off the player's controls,
 * audio listener, music and HUD, activates the cutscene camera and plays the timeline.
 * FinishEscapeCutcene undoes those steps, restores the recorded fog density, disables the
 * animators again and moves on to freeplay setup. The fog and post-process helpers are public for
 * callers outside this class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UltimateSurvival;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.UI.Tips;
using UltimateSurvival.Weather.Base;
using Freeplay.Data;
public class EscapeFromDestroyBaseActivator : MonoBehaviour{
	[SerializeField] private PlayableDirector escapeFromDestroyBaseTimeline;
	[SerializeField] private GameObject cameraCutscenes;
	[SerializeField] private List<GameObject> objectsToSetVisible;
	[SerializeField] private GameObject blackImage;
	[SerializeField] private List<GameObject> postProcess;
	private GameObject FPPCamera;
	/// <summary>
	/// Filled once in Start; these animators run only between PlayEscapeCutscene and
	/// FinishEscapeCutcene.
	/// </summary>
	List<Animator> cutsceneAnimators = new List<Animator>();
	/// <summary>
	/// Captured in Start so FinishEscapeCutcene can undo any fog changes made through the fog
	/// helpers during the cutscene.
	/// </summary>
	private float fogDensityStartValue;
	public PlayableDirector EscapeTimeline => escapeFromDestroyBaseTimeline;
	/// <summary>
	/// Passing true to GetComponentsInChildren also collects animators on inactive children, so
	/// they are disabled too.
	/// </summary>
	private void Start(){cutsceneAnimators.AddRange(GetComponentsInChildren<Animator>(true));ChangeAnimatorsEnableStatus(false);GameControllerSecond.CutscenesDirectors.SetEscapeFromDestroyBaseActivator(this);
		fogDensityStartValue = RenderSettings.fogDensity;
		FPPCamera = GameController.LocalPlayer.GetComponent<CameraTypeToggler>().FPPCamera;
	}
	/// <summary>
	/// With skipFinish true no finish coroutine starts, and the cutscene ends only through the skip
	/// hook or an outside call to FinishEscapeCutcene.
	/// </summary>
	public void PlayEscapeCutscene(bool skipFinish = false){ChangeAnimatorsEnableStatus(true);
		MonoSingleton<WeatherEventSystem>.Instance.StopWeather();escapeFromDestroyBaseTimeline.gameObject.SetActive(true);
		// Registers FinishEscapeCutcene as the skip callback; FinishEscapeCutcene later calls
		// Deinit on the same object.
		GameControllerSecond.CutscenesDirectors.skipCutscene.Init(FinishEscapeCutcene);
		GameController.WorldCamera.GetComponent<AudioListener>().enabled = false;FPPCamera.SetActive(false);
		GameController.LocalPlayer.GetComponent<PlayerData>().SleepPlayer();
		MonoSingleton<GameControllerSecond>.Instance.RaycastManager.enabled = false;
		GameController.LocalPlayer.GetComponent<CCDrivenController>().enabled = false;
		GameController.LocalPlayer.GetComponent<PlayerInputHandler>().buidableCircleActive = false;
		GameController.LocalPlayer.GetComponent<CameraTypeToggler>().canChangeCamera = false;MonoSingleton<SoundManager>.Instance.StopAllCoroutines();
		MonoSingleton<SoundManager>.Instance.background = false;
		MonoSingleton<SoundManager>.Instance.musicAudio.Stop();MouseLook.Instance.locked = true;
		GameControllerSecond.helmetGUI.SetHUDForIntro(visible: false);
		GameControllerSecond.controllerGUI.SetPanelControlsVisible(false);
		GameControllerSecond.controllerGUI.SetIndicatorsPanelVisible(false);
		GameControllerSecond.controllerGUI.SetCroshairVisible(false);SetActorObject(false);
		cameraCutscenes.SetActive(true);
		escapeFromDestroyBaseTimeline.Play();
		MonoSingleton<TipsController>.Instance.HidePanel();if (!skipFinish) {StartCoroutine(WaitForFinishTimeline());}
	}
	/// <summary>
	/// Polls every frame until no more than 3 seconds of the timeline remain, then finishes. For
	/// example, with a 20-second duration it finishes once time reaches 17.
	/// </summary>
	private IEnumerator WaitForFinishTimeline() {while (System.Math.Abs(escapeFromDestroyBaseTimeline.duration - escapeFromDestroyBaseTimeline.time) > 3d) {yield return null; }	FinishEscapeCutcene(); }
	/// <summary>
	/// Each player component, listener, camera and HUD panel switched off in PlayEscapeCutscene is
	/// switched back on here.
	/// </summary>
	public void FinishEscapeCutcene(){GameControllerSecond.CutscenesDirectors.skipCutscene.Deinit();
		cameraCutscenes.SetActive(false);GameController.WorldCamera.GetComponent<AudioListener>().enabled = true;
		GameController.LocalPlayer.GetComponent<PlayerData>().StartGame();
		MonoSingleton<GameControllerSecond>.Instance.RaycastManager.enabled = true;
		GameController.LocalPlayer.GetComponent<CCDrivenController>().enabled = true;
		GameController.LocalPlayer.GetComponent<PlayerInputHandler>().buidableCircleActive = true;
		GameController.LocalPlayer.GetComponent<CameraTypeToggler>().canChangeCamera = true;FPPCamera.SetActive(true);
		MonoSingleton<SoundManager>.Instance.background = true;
		MonoSingleton<SoundManager>.Instance.musicAudio.Play();
		MonoSingleton<SoundManager>.Instance.PlayLoop(MonoSingleton<SoundManager>.Instance.musicAudio, MonoSingleton<SoundManager>.Instance.IntroBackGroundLoop);
		MouseLook.Instance.locked = false;
		GameControllerSecond.helmetGUI.SetHUDForIntro(visible: true);
		GameControllerSecond.controllerGUI.SetPanelControlsVisible(true);
		GameControllerSecond.controllerGUI.SetIndicatorsPanelVisible(true);
		GameControllerSecond.controllerGUI.SetCroshairVisible(true);
		escapeFromDestroyBaseTimeline.gameObject.SetActive(false);SetActorObject(true);
		RenderSettings.fogDensity = fogDensityStartValue;
		ChangeAnimatorsEnableStatus(false);
		// Freeplay values are set up only after the player state and fog have been restored.
		FreeplayStartConditions.SetupBaseCampainValues();
		DataManager.Instance.FreeplayAfterIntro(false);}
	/// <summary>
	/// Hides or shows the object holding the player's animator, so it is hidden during the
	/// cutscene.
	/// </summary>
	public void SetActorObject(bool value){PlayerAnimatorController.Instance.gameObject.SetActive(value);}
	public void PostProcessActiveState(bool isActive){foreach (var item in postProcess){item.SetActive(isActive);}}
	public void SetFogDensity(float value){RenderSettings.fogDensity = value;}
	public void SetFogDensitySmoothly(float finalValue){StartCoroutine(SetFogDensityCoroutine(finalValue));}
	/// <summary>
	/// Blends from the current density to finalValue over 4.5 seconds. For example, going from 0.02
	/// to 0.1, at 2.25 seconds the density is 0.06. The assignment after the loop sets the exact
	/// target, because the last frame inside the loop lerps with a fraction below 1.
	/// </summary>
	private IEnumerator SetFogDensityCoroutine(float finalValue){float startValue = RenderSettings.fogDensity;float elapsed = 0f;float duration = 4.5f;
        while (elapsed < duration) {RenderSettings.fogDensity = Mathf.Lerp(startValue, finalValue, elapsed / duration);elapsed += Time.deltaTime;yield return null;}
		RenderSettings.fogDensity = finalValue;}
	public void SetFogDensitySmoothlyInsideCapsule(float finalValue){StartCoroutine(SetFogDensityCoroutineInsideCapsule(finalValue));}
	/// <summary>
	/// Same blend as SetFogDensityCoroutine, but over 3.8 seconds.
	/// </summary>
	private IEnumerator SetFogDensityCoroutineInsideCapsule(float finalValue){float startValue = RenderSettings.fogDensity;
		float elapsed = 0f;float duration = 3.8f;
        while (elapsed < duration) {RenderSettings.fogDensity = Mathf.Lerp(startValue, finalValue, elapsed / duration);
			elapsed += Time.deltaTime;yield return null;}RenderSettings.fogDensity = finalValue;}
	private void ChangeAnimatorsEnableStatus(bool status){foreach (var anim in cutsceneAnimators){anim.enabled = status;}}
}
