/*
 * Keeps the interface settings page in step with the shared Values.Interface state and the JSON
 * settings store reached through SettingJsonLoader.Loader. LoadSettings reads each stored key into
 * Values.Interface and writes a fallback back to the store for some missing keys. RefreshUI then
 * copies those values into the widgets. Each handler in the settings-changed region writes one
 * widget back to Values and saves that single key immediately. RememberPreviousSettings takes a
 * snapshot that DidSettingsChange compares against and SetPreviousSettings restores. A separate
 * path saves a seven-entry HUD visibility array through ES2 and switches fixed children of a HUD
 * object on or off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

namespace Evlemex.OccupyMars.GameSettings
{
	public class Interface : MonoBehaviour, ISettingsGroup
	{
		/// <summary>
		/// This is an index into the three options that UpdateDropdown builds, so 1 selects the
		/// second entry, SettingsOnPress.
		/// </summary>
		[SerializeField] private int defaultHUDInteractableItems = 1;
		[SerializeField] private bool defaultEnableVoiceTextSubtitles = true;
		/// <summary>
		/// This is an index into the five crosshair colour options, so 1 selects the RedColor
		/// entry.
		/// </summary>
		[SerializeField] private int defaultCrossHairColor = 1;
		[Range(0.0f, 1.0f)] [SerializeField] private float defaultCrossHairTransparency = 1.0f;
		private CanvasGroup canvasGroupHUD;
		/// <summary>
		/// Only SetOcclusion reads this toggle. Its state is never written to Values or to the
		/// store.
		/// </summary>
		[SerializeField] private Toggle Occlusion;
		private Camera cameraComponent;
		/// <summary>
		/// These seven toggles map, in declaration order, to indices 0 through 6 of the bool array
		/// used by SetUI, SaveChanges and SetChange.
		/// </summary>
		public Toggle stamina;
		public Toggle oxygen;
		public Toggle hunger;
		public Toggle desire;
		public Toggle info;
		public Toggle compass;
		public Toggle background;

		[Header("Default Settings")]
		[SerializeField] private bool defaultHUD;
		[SerializeField] private bool defaultHUDHelmetBorders;
		[SerializeField] private bool defaultHUDBinds;
		[SerializeField] private bool defaultHUDQuestTargets;
		/// <summary>
		/// Range only limits what the inspector accepts. Values loaded from the store are not
		/// clamped to it.
		/// </summary>
		[Range(1.0f, 30.0f)] [SerializeField] private float defaultInteractionDetectionRange;
		[SerializeField] private bool defaulShowMessagesInTPP;

		[Header("Previous Settings")]
		private bool previousHUD;
		private bool previousHUDHelmetBorders;
		private bool previousHUDBinds;
		private bool previousHUDQuestTargets;
		private int previousHUDInteractableItems;
		private float previousInteractionDetectionRange;
		private bool previousEnableVoiceTextSubtitles;
		private int previousCrossHairColor;
		private float previousCrossHairTransparency;
		private bool previousShowMessagesInTPP;

		[Header("Main Menu UI Elements")]
		[SerializeField] private Toggle HUD;
		[SerializeField] private Toggle HUDHelmetBorders;
		[SerializeField] private Toggle HUDBinds;
		[SerializeField] private Toggle HUDQuestTargets;
		[SerializeField] private TMP_Dropdown HUDInteractableItems;
		[SerializeField] private Slider interactionDetectionRange;
		[SerializeField] private Toggle enableVoiceMessageSubtitles;
		[SerializeField] private TMP_Dropdown crossHairColor;
		[SerializeField] private Slider crossHairTransparency;
		[SerializeField] private Toggle ShowMessagesInTPP;

		private GameObject objHUD;
		/// <summary>
		/// These are extra HUD objects whose CanvasGroup alpha follows the main HUD.
		/// SetupSceneObject appends to the list on each call, and SetHUDVisible fetches a
		/// CanvasGroup from every entry.
		/// </summary>
		List<GameObject> additionalObjHUD = new List<GameObject>();

		bool[] visibleComponents;

		private void OnEnable()
		{
		}

		/// <summary>
		/// Returns true if any of the ten values differs from the last snapshot. The floats are
		/// compared exactly, so any slider move counts unless the value is returned exactly.
		/// </summary>
		public bool DidSettingsChange()
		{
			return previousHUD != Values.Interface.ENABLE_HUD ||
				 previousHUDHelmetBorders != Values.Interface.ENABLE_HELMET_BORDERS ||
				 previousHUDBinds != Values.Interface.ENABLE_HUD_KEYS ||
				 previousHUDQuestTargets != Values.Interface.ENABLE_HUD_TARGETS ||
				 previousHUDInteractableItems != Values.Interface.ENABLE_HUD_INTERACTABLES ||
				 previousInteractionDetectionRange != Values.Interface.INTERACTABLES_DETECTION_RANGE ||
				 previousEnableVoiceTextSubtitles != Values.Interface.ENABLE_VOICE_MESSAGE_SUBTITLES ||
				 previousCrossHairColor != Values.Interface.CROSSHAIR_COLOR ||
				 previousCrossHairTransparency != Values.Interface.CROSSHAIR_TRANSPARENCY ||
				 previousShowMessagesInTPP != Values.Interface.ENABLE_MESSAGES_TPP;
		}

		/// <summary>
		/// Copies a seven-entry array into the toggles: stamina, oxygen, hunger, desire, info,
		/// compass, background. A shorter array throws IndexOutOfRangeException.
		/// </summary>
		void SetUI(bool[] _list)
		{
			stamina.isOn = _list[0];
			oxygen.isOn = _list[1];
			hunger.isOn = _list[2];
			desire.isOn = _list[3];
			info.isOn = _list[4];
			compass.isOn = _list[5];
			background.isOn = _list[6];
		}

		public void SaveChanges()
		{
			// The element order here has to match the indices that SetChange and SetUI read.
			bool[] _list = { stamina.isOn, oxygen.isOn, hunger.isOn, desire.isOn, info.isOn, compass.isOn, background.isOn };
			ES2.Save<bool>(_list, "GameData?tag=settingsVisibleHUDComponents");
			SetChange(_list);
		}

		/// <summary>
		/// Each index switches fixed child positions under objHUD's first child, so reordering that
		/// hierarchy changes what gets hidden. Index 4 drives children 4 and 16, index 6 drives
		/// children 3 and 1, and index 5 also shows or hides every target through the
		/// TargetManager.
		/// </summary>
		void SetChange(bool[] _list)
		{
			objHUD.transform.GetChild(0).GetChild(9).gameObject.SetActive(_list[0]);
			objHUD.transform.GetChild(0).GetChild(5).gameObject.SetActive(_list[1]);
			objHUD.transform.GetChild(0).GetChild(7).gameObject.SetActive(_list[2]);
			objHUD.transform.GetChild(0).GetChild(6).gameObject.SetActive(_list[3]);
			objHUD.transform.GetChild(0).GetChild(4).gameObject.SetActive(_list[4]);
			objHUD.transform.GetChild(0).GetChild(16).gameObject.SetActive(_list[4]);
			objHUD.transform.GetChild(0).GetChild(12).gameObject.SetActive(_list[5]);
			if (_list[5])
			{
				UltimateSurvivalMod.GameControllerSecond.TargetManager.ShowAllTargets();
			}
			else
			{
				UltimateSurvivalMod.GameControllerSecond.TargetManager.HideAllTargets();
			}
			objHUD.transform.GetChild(0).GetChild(3).gameObject.SetActive(_list[6]);
			objHUD.transform.GetChild(0).GetChild(1).gameObject.SetActive(_list[6]);
		}

		/// <summary>
		/// Records the current widget state as the snapshot, then puts the inspector defaults into
		/// the widgets. SaveSettins writes from Values.Interface, not from the widgets, so the
		/// defaults only reach the store once Values has picked them up from the widgets.
		/// </summary>
		public void SetDefaultSettings()
		{
			// The option lists are rebuilt first so that the dropdown indices assigned below land
			// on entries that exist.
			UpdateDropdown();

			previousHUD = HUD.isOn;
			previousHUDHelmetBorders = HUDHelmetBorders.isOn;
			previousHUDBinds = HUDBinds.isOn;
			previousHUDQuestTargets = HUDQuestTargets.isOn;
			previousHUDInteractableItems = HUDInteractableItems.value;
			previousInteractionDetectionRange = interactionDetectionRange.value;
			previousEnableVoiceTextSubtitles = enableVoiceMessageSubtitles.isOn;
			previousCrossHairColor = crossHairColor.value;
			previousCrossHairTransparency = crossHairTransparency.value;
			previousShowMessagesInTPP = ShowMessagesInTPP.isOn;

			HUD.isOn = defaultHUD;
			HUDHelmetBorders.isOn = defaultHUDHelmetBorders;
			HUDBinds.isOn = defaultHUDBinds;
			HUDQuestTargets.isOn = defaultHUDQuestTargets;
			HUDInteractableItems.value = defaultHUDInteractableItems;
			interactionDetectionRange.value = defaultInteractionDetectionRange;
			enableVoiceMessageSubtitles.isOn = defaultEnableVoiceTextSubtitles;
			crossHairColor.value = defaultCrossHairColor;
			crossHairTransparency.value = defaultCrossHairTransparency;
			ShowMessagesInTPP.isOn = defaulShowMessagesInTPP;

			SaveSettins();
		}

		/// <summary>
		/// Puts the snapshot back into Values.Interface and saves all keys. The widgets are not
		/// changed here; RefreshUI updates them.
		/// </summary>
		public void SetPreviousSettings()
		{
			Values.Interface.ENABLE_HUD = previousHUD;
			Values.Interface.ENABLE_HELMET_BORDERS = previousHUDHelmetBorders;
			Values.Interface.ENABLE_HUD_KEYS = previousHUDBinds;
			Values.Interface.ENABLE_HUD_TARGETS = previousHUDQuestTargets;
			Values.Interface.ENABLE_HUD_INTERACTABLES = previousHUDInteractableItems;
			Values.Interface.INTERACTABLES_DETECTION_RANGE = previousInteractionDetectionRange;
			Values.Interface.ENABLE_VOICE_MESSAGE_SUBTITLES = previousEnableVoiceTextSubtitles;
			Values.Interface.CROSSHAIR_COLOR = previousCrossHairColor;
			Values.Interface.CROSSHAIR_TRANSPARENCY = previousCrossHairTransparency;
			Values.Interface.ENABLE_MESSAGES_TPP = previousShowMessagesInTPP;

			SaveSettins();
		}

		/// <summary>
		/// Every key is optional. If enableHUD, enableHUDHelmetBorders, enableHUDBinds,
		/// enableHUDQuestTargets or enableMessagesTPP is missing, Values keeps its current value
		/// and nothing is saved. The other five keys get a fallback that is written to Values, to
		/// the widget and back to the store. Malformed stored text makes bool.Parse, int.Parse or
		/// float.Parse throw FormatException. Floats are written with ToString and read with
		/// float.Parse, and both use the current culture.
		/// </summary>
		public void LoadSettings()
		{
			UpdateDropdown();

			if (SettingJsonLoader.Loader.GetValue("enableHUD", out string jsonEnableHUDString))
			{
				Values.Interface.ENABLE_HUD = bool.Parse(jsonEnableHUDString);
			}

			if (SettingJsonLoader.Loader.GetValue("enableHUDHelmetBorders", out string jsonEnableHUDHelmetBordersString))
			{
				Values.Interface.ENABLE_HELMET_BORDERS = bool.Parse(jsonEnableHUDHelmetBordersString);
			}

			if (SettingJsonLoader.Loader.GetValue("enableHUDBinds", out string jsonEnableHUDBindsString))
			{
				Values.Interface.ENABLE_HUD_KEYS = bool.Parse(jsonEnableHUDBindsString);
			}

			if (SettingJsonLoader.Loader.GetValue("enableHUDQuestTargets", out string jsonEnableHUDQuestTargetsString))
			{
				Values.Interface.ENABLE_HUD_TARGETS = bool.Parse(jsonEnableHUDQuestTargetsString);
			}

			if (SettingJsonLoader.Loader.GetValue("enableHUDInteractableItemsOutline", out string jsonHUDEnableInteractableItemsOutlineString))
			{
				Values.Interface.ENABLE_HUD_INTERACTABLES = int.Parse(jsonHUDEnableInteractableItemsOutlineString);
			}
			else
			{
				// The chained assignment sets Values and the dropdown to 1, which is the
				// SettingsOnPress entry.
				HUDInteractableItems.value = Values.Interface.ENABLE_HUD_INTERACTABLES = 1;
				SettingJsonLoader.Loader.SaveValue("enableHUDInteractableItemsOutline", Values.Interface.ENABLE_HUD_INTERACTABLES.ToString());
			}

			if (SettingJsonLoader.Loader.GetValue("interactionDetectionRange", out string jsonInteractionDetectionRangeString))
			{
				Values.Interface.INTERACTABLES_DETECTION_RANGE = float.Parse(jsonInteractionDetectionRangeString);
			}
			else
			{
				// The same chained pattern sets both Values and the slider to 10.
				interactionDetectionRange.value = Values.Interface.INTERACTABLES_DETECTION_RANGE = 10.0f;
				SettingJsonLoader.Loader.SaveValue("interactionDetectionRange", Values.Interface.INTERACTABLES_DETECTION_RANGE.ToString());
			}

			if (SettingJsonLoader.Loader.GetValue("enableVoiceMessageSubtitles", out string jsonEnableVoiceMessageSubtitles))
			{
				Values.Interface.ENABLE_VOICE_MESSAGE_SUBTITLES = bool.Parse(jsonEnableVoiceMessageSubtitles);
			}
			else
			{
				// Unlike the other fallbacks, this one comes from the serialized default rather
				// than a literal.
				Values.Interface.ENABLE_VOICE_MESSAGE_SUBTITLES = defaultEnableVoiceTextSubtitles;
				enableVoiceMessageSubtitles.isOn = defaultEnableVoiceTextSubtitles;
				SettingJsonLoader.Loader.SaveValue("enableVoiceMessageSubtitles", Values.Interface.ENABLE_VOICE_MESSAGE_SUBTITLES.ToString());
			}

			if (SettingJsonLoader.Loader.GetValue("crossHairColor", out string jsonCrossHairColorString))
			{
				Values.Interface.CROSSHAIR_COLOR = int.Parse(jsonCrossHairColorString);
			}
			else
			{
				// The fallback here is the literal 0, the White entry. SetDefaultSettings uses
				// defaultCrossHairColor instead.
				crossHairColor.value = Values.Interface.CROSSHAIR_COLOR = 0;
				SettingJsonLoader.Loader.SaveValue("crossHairColor", Values.Interface.CROSSHAIR_COLOR.ToString());
			}

			if (SettingJsonLoader.Loader.GetValue("crossHairTransparency", out string jsonCrossHairTransparencyString))
			{
				Values.Interface.CROSSHAIR_TRANSPARENCY = float.Parse(jsonCrossHairTransparencyString);
			}
			else
			{
				crossHairTransparency.value = Values.Interface.CROSSHAIR_TRANSPARENCY = 1.0f;
				SettingJsonLoader.Loader.SaveValue("crossHairTransparency", Values.Interface.CROSSHAIR_TRANSPARENCY.ToString());
			}

			if (SettingJsonLoader.Loader.GetValue("enableMessagesTPP", out string jsonEnableMessagesTPP))
			{
				Values.Interface.ENABLE_MESSAGES_TPP = bool.Parse(jsonEnableMessagesTPP);
			}
		}

		/// <summary>
		/// Writes all ten keys from Values.Interface under the same names that LoadSettings reads.
		/// Bools are stored as "True" or "False", which bool.Parse accepts.
		/// </summary>
		public void SaveSettins()
		{ 
			SettingJsonLoader.Loader.SaveValue("enableHUD", Values.Interface.ENABLE_HUD.ToString());
			SettingJsonLoader.Loader.SaveValue("enableHUDHelmetBorders", Values.Interface.ENABLE_HELMET_BORDERS.ToString());
			SettingJsonLoader.Loader.SaveValue("enableHUDBinds", Values.Interface.ENABLE_HUD_KEYS.ToString());
			SettingJsonLoader.Loader.SaveValue("enableHUDQuestTargets", Values.Interface.ENABLE_HUD_TARGETS.ToString());
			SettingJsonLoader.Loader.SaveValue("enableHUDInteractableItemsOutline", Values.Interface.ENABLE_HUD_INTERACTABLES.ToString());
			SettingJsonLoader.Loader.SaveValue("interactionDetectionRange", Values.Interface.INTERACTABLES_DETECTION_RANGE.ToString());
			SettingJsonLoader.Loader.SaveValue("enableVoiceMessageSubtitles", Values.Interface.ENABLE_VOICE_MESSAGE_SUBTITLES.ToString());
			SettingJsonLoader.Loader.SaveValue("crossHairColor", Values.Interface.CROSSHAIR_COLOR.ToString());
			SettingJsonLoader.Loader.SaveValue("crossHairTransparency", Values.Interface.CROSSHAIR_TRANSPARENCY.ToString());
			SettingJsonLoader.Loader.SaveValue("enableMessagesTPP", Values.Interface.ENABLE_MESSAGES_TPP.ToString());
		}

		/// <summary>
		/// Pushes Values.Interface into the widgets. The dropdown options are rebuilt first so
		/// their indices resolve and their labels use the current language.
		/// </summary>
		public void RefreshUI()
		{
			UpdateDropdown();

			HUD.isOn = Values.Interface.ENABLE_HUD;
			HUDHelmetBorders.isOn = Values.Interface.ENABLE_HELMET_BORDERS;
			HUDBinds.isOn = Values.Interface.ENABLE_HUD_KEYS;
			HUDQuestTargets.isOn = Values.Interface.ENABLE_HUD_TARGETS;
			HUDInteractableItems.value = Values.Interface.ENABLE_HUD_INTERACTABLES;
			interactionDetectionRange.value = Values.Interface.INTERACTABLES_DETECTION_RANGE;
			enableVoiceMessageSubtitles.isOn = Values.Interface.ENABLE_VOICE_MESSAGE_SUBTITLES;
			crossHairColor.value = Values.Interface.CROSSHAIR_COLOR;
			crossHairTransparency.value = Values.Interface.CROSSHAIR_TRANSPARENCY;
			ShowMessagesInTPP.isOn = Values.Interface.ENABLE_MESSAGES_TPP;
		}

		/// <summary>
		/// Clears and refills both dropdowns so that repeated calls do not duplicate entries and
		/// the labels follow the current language. The option order defines the stored integers.
		/// For interactables, 0 is always, 1 is on press and 2 is never. For the crosshair, 0 is
		/// White through 4 for Yellow, in the order added.
		/// </summary>
		private void UpdateDropdown()
		{
			HUDInteractableItems.options.Clear();
			HUDInteractableItems.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.SettingsOnAlways) });
			HUDInteractableItems.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.SettingsOnPress) });
			HUDInteractableItems.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.SettingsOnNever) });

			crossHairColor.options.Clear();
			crossHairColor.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(UltimateSurvival.GUISystem.CrosshairColorType.WhiteColor.ToString()) });
			crossHairColor.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(UltimateSurvival.GUISystem.CrosshairColorType.RedColor.ToString()) });
			crossHairColor.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(UltimateSurvival.GUISystem.CrosshairColorType.BlueColor.ToString()) });
			crossHairColor.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(UltimateSurvival.GUISystem.CrosshairColorType.GreenColor.ToString()) });
			crossHairColor.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(UltimateSurvival.GUISystem.CrosshairColorType.YellowColor.ToString()) });

		}

		public void ApplySettings()
		{
		}

		/// <summary>
		/// Caches the world camera and the helmet HUD CanvasGroup. It must run before
		/// RefreshSceneObject, which reads canvasGroupHUD. SetOcclusion does nothing until
		/// cameraComponent is set.
		/// </summary>
		public void SetupSceneObject()
		{
			cameraComponent = UltimateSurvival.GameController.WorldCamera.GetComponent<Camera>();
			canvasGroupHUD = UltimateSurvivalMod.GameControllerSecond.helmetGUI.CanvasGroupFPP;

			additionalObjHUD.Add(UltimateSurvivalMod.GameControllerSecond.damageGUI.canvasFadePlayerEffect.gameObject);
		}

		public void RefreshSceneObject()
		{
			SetHUDVisible(Values.Interface.ENABLE_HUD);
		}

		/// <summary>
		/// Convert.ToSingle maps true to 1 and false to 0. For example, hiding a HUD whose alpha is
		/// 1 sets it and every extra object to 0. If the main alpha already matches, the method
		/// returns early and the extra objects are not touched.
		/// </summary>
		private void SetHUDVisible(bool isVisible)
		{
			float alpha = Convert.ToSingle(isVisible);
			Debug.Log(canvasGroupHUD.alpha.ToString() + " " + alpha.ToString());

			if (Mathf.Approximately(canvasGroupHUD.alpha, alpha))
			{
				return;
			}

			canvasGroupHUD.alpha = alpha;
			foreach (var item in additionalObjHUD)
			{
				item.GetComponent<CanvasGroup>().alpha = alpha;
			}
		}

		#region SETTINGS CHANGED

		/// <summary>
		/// This and the handlers below copy one widget into Values and save only that key. The
		/// helmet GUI check uses Unity's object test, so a destroyed or unset GUI is skipped.
		/// </summary>
		public void SetHUDVisible()
		{
			Values.Interface.ENABLE_HUD = HUD.isOn;
			SettingJsonLoader.Loader.SaveValue("enableHUD", HUD.isOn.ToString());

			if (UltimateSurvivalMod.GameControllerSecond.helmetGUI)
			{
				UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetAllViews.RefreshAllViewCanvases();
			}
		}

		public void SetHelmetBordersVisible()
		{
			Values.Interface.ENABLE_HELMET_BORDERS = HUDHelmetBorders.isOn;
			SettingJsonLoader.Loader.SaveValue("enableHUDHelmetBorders", HUDHelmetBorders.isOn.ToString());

			if (UltimateSurvivalMod.GameControllerSecond.helmetGUI)
			{
				UltimateSurvivalMod.GameControllerSecond.helmetGUI.SetHelmetBorders(Values.Interface.ENABLE_HELMET_BORDERS);
			}
		}

		public void SetKeyBindsVisible()
		{
			Values.Interface.ENABLE_HUD_KEYS = HUDBinds.isOn;
			SettingJsonLoader.Loader.SaveValue("enableHUDBinds", HUDBinds.isOn.ToString());

			if (UltimateSurvivalMod.GameControllerSecond.controllerGUI)
			{
				UltimateSurvivalMod.GameControllerSecond.controllerGUI.SetPanelControlsVisible(Values.Interface.ENABLE_HUD_KEYS);
			}
		}

		/// <summary>
		/// Only stores the choice. Nothing in the scene is refreshed here.
		/// </summary>
		public void SetQuestTargetsVisible()
		{
			Values.Interface.ENABLE_HUD_TARGETS = HUDQuestTargets.isOn;
			SettingJsonLoader.Loader.SaveValue("enableHUDQuestTargets", HUDQuestTargets.isOn.ToString());
		}

		/// <summary>
		/// Stores the dropdown index, as listed in UpdateDropdown, not a bool.
		/// </summary>
		public void SetInteractableItemsVisible()
		{
			Values.Interface.ENABLE_HUD_INTERACTABLES = HUDInteractableItems.value;
			SettingJsonLoader.Loader.SaveValue("enableHUDInteractableItemsOutline", HUDInteractableItems.value.ToString());
		}

		public void SetCrossHairColor()
		{
			Values.Interface.CROSSHAIR_COLOR = crossHairColor.value;
			SettingJsonLoader.Loader.SaveValue("crossHairColor", crossHairColor.value.ToString());
		}

		public void SetCrossHairTransparency()
		{
			Values.Interface.CROSSHAIR_TRANSPARENCY = crossHairTransparency.value;
			SettingJsonLoader.Loader.SaveValue("crossHairTransparency", crossHairTransparency.value.ToString());
		}

		public void SetInteractablesDetectionRange()
		{
			Values.Interface.INTERACTABLES_DETECTION_RANGE = interactionDetectionRange.value;
			SettingJsonLoader.Loader.SaveValue("interactionDetectionRange", interactionDetectionRange.value.ToString());
		}

		public void SetEnableVoiceMessageSubtitles()
		{
			Values.Interface.ENABLE_VOICE_MESSAGE_SUBTITLES = enableVoiceMessageSubtitles.isOn;
			SettingJsonLoader.Loader.SaveValue("enableVoiceMessageSubtitles", enableVoiceMessageSubtitles.isOn.ToString());
		}

		public void SetMessagesInTPP()
		{
			Values.Interface.ENABLE_MESSAGES_TPP = ShowMessagesInTPP.isOn;
			SettingJsonLoader.Loader.SaveValue("enableMessagesTPP", ShowMessagesInTPP.isOn.ToString());

			if (UltimateSurvivalMod.GameControllerSecond.helmetGUI)
			{
				UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetAllViews.RefreshAllViewCanvases();
			}
		}

		/// <summary>
		/// Only affects the cached camera, and nothing is persisted. Before SetupSceneObject runs,
		/// both branches do nothing.
		/// </summary>
		public void SetOcclusion()
		{
			if (Occlusion.isOn)
			{
				if (cameraComponent != null)
				{
					cameraComponent.useOcclusionCulling = true;
				}
			}
			else
			{
				if (cameraComponent != null)
				{
					cameraComponent.useOcclusionCulling = false;
				}
			}
		}
		#endregion

		/// <summary>
		/// The HUD toggle is offered as the control to select first when the page gets focus.
		/// </summary>
		public Selectable GetFirstSelected()
		{
			return HUD;
		}

		/// <summary>
		/// Call this before editing starts, so that DidSettingsChange and SetPreviousSettings work
		/// against this state.
		/// </summary>
		public void RememberPreviousSettings()
		{
			previousHUD = Values.Interface.ENABLE_HUD;
			previousHUDHelmetBorders = Values.Interface.ENABLE_HELMET_BORDERS;
			previousHUDBinds = Values.Interface.ENABLE_HUD_KEYS;
			previousHUDQuestTargets = Values.Interface.ENABLE_HUD_TARGETS;
			previousHUDInteractableItems = Values.Interface.ENABLE_HUD_INTERACTABLES;
			previousInteractionDetectionRange = Values.Interface.INTERACTABLES_DETECTION_RANGE;
			previousEnableVoiceTextSubtitles = Values.Interface.ENABLE_VOICE_MESSAGE_SUBTITLES;
			previousCrossHairColor = Values.Interface.CROSSHAIR_COLOR;
			previousCrossHairTransparency = Values.Interface.CROSSHAIR_TRANSPARENCY;
			previousShowMessagesInTPP = Values.Interface.ENABLE_MESSAGES_TPP;
		}

	}
}
