/*
 * Keeps the game's control and view options (mouse and crane sensitivity, field of view,
 * inversion, acceleration, grid building, hardware lighting, head bobbing, hold-to-use-tool,
 * movement type) in step across three places: the UI controls, the static Values.Game store, and
 * the strings persisted through SettingJsonLoader. LoadSettings parses saved strings into
 * Values.Game, and RefreshUI pushes Values.Game into the controls. The Set* handlers copy a
 * control's value into Values.Game and save it at once. RememberPreviousSettings snapshots
 * Values.Game into the previous* fields, DidSettingsChange compares against that snapshot, and
 * SetPreviousSettings writes it back. SetDefaultSettings moves controls to the serialized
 * defaults, and changes to field of view and hardware lighting are broadcast through static
 * events.
 */
using System;

using TMPro;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.GameSettings
{
	public class Game : MonoBehaviour, ISettingsGroup
	{
		/// <summary>
		/// Both events start with an empty delegate, so they can be invoked without a null check
		/// even when nothing has subscribed.
		/// </summary>
		public static event Action<bool> OnUseHardwareLightingChanged = delegate(bool a) { };
		public static event Action<float> OnFovChanged = delegate(float a) { };
				
		/// <summary>
		/// Sensitivity defaults are slider positions in 0..1, not final sensitivities; they pass
		/// through the same mapping as SetMouseSensitivity and SetCraneSensitivity. The field of
		/// view default is used directly as degrees.
		/// </summary>
		[Header("Default values")]
		[Range(0f, 1f)]
		[SerializeField]
		private float defaultMouseSensitivity;
		[Range(0f, 1f)]
		[SerializeField]
		private float defaultMouseSensitivityTPP;
		[Range(0f, 1f)]
		[SerializeField]
		private float defaultCraneSensitivity;
		[Range(60f, 90f)]
		[SerializeField]
		private float defaultFov;
		[SerializeField]
		private bool defaultInvertMouse;
		[SerializeField]
		private bool defaultInvertMouseHorizontally;
		[SerializeField]
		private bool defaultAccelerationMouse;
		[SerializeField]
		private bool defaultAllOnGrid;
		[SerializeField]
		private bool defaultUseHardwareLighting;
		[SerializeField]
		private bool defaultHeadBobbing;
		[SerializeField]
		private bool defaultHoldToUseTool;
		[SerializeField]
		private movementTypeOptions defaultMovementType;

		[Space]
		[Header("Previous values")]
		private float previousMouseSensitivity;
		private float previousMouseSensitivityTPP;
		private float previousCraneSensitivity;
		private float previousFov;
		private bool previousInvertMouse;
		private bool previousInvertMouseHorizontally;
		private bool previousAccelerationMouse;
		private bool previousAllOnGrid;
		private bool previousUseHardwareLighting;
		private bool previousHeadBobbing;
		private bool previousHoldtoUseTool;
		private movementTypeOptions previousMovementType;

		[Space]
		[Header("UI elements")]
		[SerializeField]
		private Slider mouseSensitivitySlider;
		[SerializeField]
		private Slider mouseSensitivityTPPSlider;
		[SerializeField]
		private Toggle mouseInvertToggle;
		[SerializeField]
		private Toggle mouseInvertHorizontalToggle;
		[SerializeField]
		private Toggle mouseAccelerationToggle;
		[SerializeField]
		private Toggle buildAllOnGridToggle;
		[SerializeField]
		private Toggle useHardwareLightingToggle;
		[SerializeField]
		private Toggle headBobbingToggle;
		[SerializeField]
		private Toggle holdToUseToolToggle;
		[SerializeField]
		private Slider craneSensitivitySlider;
		[SerializeField]
		private Slider fovSlider;
		[SerializeField]
		private TMP_Dropdown movementType;
		
		/// <summary>
		/// Only sets the slider's bounds; the current value is left for the Slider to clamp.
		/// </summary>
		public void SetSlidersValues(Slider slider, float min, float max)
		{
			slider.minValue = min;
			slider.maxValue = max;
		}

		/// <summary>
		/// SetupMovementType runs last, rebuilding the dropdown's localized labels after its index
		/// has been set.
		/// </summary>
		public void SetDefaultSettings()
		{
			SetDefaultBuildAllOnGrid();
			SetDefaultMouseAcceleration();
			SetDefaultMouseInvert();
			SetDefaultMouseInvertHorizontal();
			SetDefaultMouseSensitivity();
			SetDefaultMouseSensitivityTPP();
			SetDefaultCraneSensitivity();
			SetDefaultFov();
			SetDefaultUseHardwareLighting();
			SetDefaultHeadBobbing();
			SetDefaultHoldToUseTool();
			SetDefaultMovementType();
			SetupMovementType();
		}

		public void SetPreviousSettings()
		{
			SetPreviousBuildAllOnGrid();
			SetPreviousMouseAcceleration();
			SetPreviousMouseInvert();
			SetPreviousMouseInvertHorizontal();
			SetPreviousMouseSensitivity();
			SetPreviousMouseSensitivityTPP();
			SetPreviousCraneSensitivity();
			SetPreviousFov();
			SetPreviousUseHardwareLighting();
			SetPreviousHeadBobbing();
			SetPreviousHoldToUseTool();
			SetPreviousMovementType();
			SetupMovementType();
		}

		/// <summary>
		/// A key that is present overwrites Values.Game; a missing key leaves the current value,
		/// except for the noted cases. bool.Parse and float.Parse throw on text they cannot read,
		/// which stops the remaining keys from loading.
		/// </summary>
		public void LoadSettings()
		{
			string valueString;

			if (SettingJsonLoader.Loader.GetValue("BuildAllOnGrid", out valueString))
			{
				Values.Game.BUILD_ALL_ON_GRID = bool.Parse(valueString);
			}
			if (SettingJsonLoader.Loader.GetValue("MouseAcceleration", out valueString))
			{
				Values.Game.MOUSE_ACCELERATION = bool.Parse(valueString);
			}
			if (SettingJsonLoader.Loader.GetValue("MouseSensitivity_FPP", out valueString))
			{
				Values.Game.MOUSE_SENSITIVITY_FPP = float.Parse(valueString);
			}
			else
			{
				// With no saved first-person value, the serialized default is applied, which also
				// moves the slider and saves the result.
				SetDefaultMouseSensitivity();
			}
			if (SettingJsonLoader.Loader.GetValue("MouseSensitivity_TPP", out valueString))
			{
				Values.Game.MOUSE_SENSITIVITY_TPP = float.Parse(valueString);
			}
			else
			{
				SetDefaultMouseSensitivityTPP();
			}
			if (SettingJsonLoader.Loader.GetValue("CraneSensitivity", out valueString))
			{
				Values.Game.CRANE_SENSITIVITY = float.Parse(valueString);
			}
			// Field of view is the only loaded value that is pushed to its slider and broadcast
			// here. Every other control waits for RefreshUI.
			if (SettingJsonLoader.Loader.GetValue("Fov", out valueString))
			{
				Values.Game.FOV = float.Parse(valueString);
				fovSlider.value = Values.Game.FOV;
				OnFovChanged(Values.Game.FOV);
			}
			if (SettingJsonLoader.Loader.GetValue("MouseInvert", out valueString))
			{
				Values.Game.MOUSE_INVERT = bool.Parse(valueString);
			}
			if (SettingJsonLoader.Loader.GetValue("HardwareLighting", out valueString))
			{
				// The event fires before the toggle is updated, so subscribers see the new
				// Values.Game value first.
				Values.Game.USE_HARDWARE_LIGHTING = bool.Parse(valueString);
				OnUseHardwareLightingChanged(Values.Game.USE_HARDWARE_LIGHTING);
				useHardwareLightingToggle.isOn = Values.Game.USE_HARDWARE_LIGHTING;
			}
			if (SettingJsonLoader.Loader.GetValue("MouseInvertHorizontal", out valueString))
			{
				Values.Game.MOUSE_INVERT_HORIZONTAL = bool.Parse(valueString);
			}
			else
			{
				// With no saved value, the flag is taken from the toggle's current state and then
				// saved.
				SetMouseInvertHorizontal();
			}
			// The key name differs in style from the others and must match the one used by every
			// save call for movement type.
			if (SettingJsonLoader.Loader.GetValue("movementAcceleration", out valueString))
			{
				Values.Game.MOVEMENT_ACCELERATION = bool.Parse(valueString);
			}
			if (SettingJsonLoader.Loader.GetValue("HeadBobbing", out valueString))
			{
				Values.Game.HEAD_BOBBING = bool.Parse(valueString);
			}
			if (SettingJsonLoader.Loader.GetValue("HoldToUseTool", out valueString))
			{
				Values.Game.HOLD_TO_USE_TOOL = bool.Parse(valueString);
			}
			SetupMovementType();
		}

		/// <summary>
		/// Inverts the slider-to-sensitivity mapping. Below slider 0.5 the stored value is (s +
		/// 0.02) * MOUSE_SENSITIVITY_MOD, so s = value / MOD - 0.02. Above that the exponential
		/// curve is undone.
		/// </summary>
		public void RefreshUI()
		{
			buildAllOnGridToggle.isOn = Values.Game.BUILD_ALL_ON_GRID;
			mouseInvertToggle.isOn = Values.Game.MOUSE_INVERT;
			// Picks the branch by trying the linear inverse first. The linear range ends at a
			// ratio of 0.52 (slider about 0.5), while the curve's smallest ratio is 0.82^6 + 0.24
			// ≈ 0.544. That gives 0.524 after subtracting 0.02, which is not below 0.5, so the two
			// ranges do not overlap.
			if (Values.Game.MOUSE_SENSITIVITY_FPP / Values.Game.MOUSE_SENSITIVITY_MOD - 0.02f < 0.5f)
			{
				this.mouseSensitivitySlider.value = Values.Game.MOUSE_SENSITIVITY_FPP / Values.Game.MOUSE_SENSITIVITY_MOD - 0.02f;
			}
			else
			{
				// Example: slider 0.7 was saved as ComputeExponentialMouseValue(0.72) = 1.02^6 +
				// 0.24 ≈ 1.366 times MOD. The ratio 1.366 gives (1.126)^(1/6) - 0.3 = 0.72, and
				// subtracting 0.02 returns 0.70.
				this.mouseSensitivitySlider.value = ComputeExponentialMouseValueInverse(Values.Game.MOUSE_SENSITIVITY_FPP / Values.Game.MOUSE_SENSITIVITY_MOD) - 0.02f;
			}
			if (Values.Game.MOUSE_SENSITIVITY_TPP / Values.Game.MOUSE_SENSITIVITY_MOD - 0.02f < 0.5f)
			{
				this.mouseSensitivityTPPSlider.value = Values.Game.MOUSE_SENSITIVITY_TPP / Values.Game.MOUSE_SENSITIVITY_MOD - 0.02f;
			}
			else
			{
				this.mouseSensitivityTPPSlider.value = ComputeExponentialMouseValueInverse(Values.Game.MOUSE_SENSITIVITY_TPP / Values.Game.MOUSE_SENSITIVITY_MOD) - 0.02f;
			}
			// Crane sensitivity is linear only: stored = (s + 0.02) * CRANE_SENSITIVITY_MOD.
			// Slider 0 therefore maps to 0.02 * MOD, never zero.
			craneSensitivitySlider.value = Values.Game.CRANE_SENSITIVITY / Values.Game.CRANE_SENSITIVITY_MOD - 0.02f;
			mouseInvertToggle.isOn = Values.Game.MOUSE_INVERT;
			mouseInvertHorizontalToggle.isOn = Values.Game.MOUSE_INVERT_HORIZONTAL;
			mouseAccelerationToggle.isOn = Values.Game.MOUSE_ACCELERATION;
			// Dropdown index 0 is Realistic (acceleration on) and 1 is Instant; the cast works
			// because the enum declares Realistic = 0 and Instant = 1.
			movementType.value = Values.Game.MOVEMENT_ACCELERATION ? (int)movementTypeOptions.Realistic : (int)movementTypeOptions.Instant;
			// Needed so the dropdown's caption redraws after its value is set from code.
			movementType.RefreshShownValue();
			headBobbingToggle.isOn = Values.Game.HEAD_BOBBING;
			holdToUseToolToggle.isOn = Values.Game.HOLD_TO_USE_TOOL;
		}

		/// <summary>
		/// Every setter already writes Values.Game and saves at once, so this method does nothing.
		/// </summary>
		public void ApplySettings()
		{
		}

		/// <summary>
		/// The toggle's current state goes into the snapshot before it changes. Setting isOn raises
		/// the Toggle's onValueChanged when the state differs, so any listener wired there runs
		/// before the save. The save writes whatever Values.Game holds at that moment.
		/// </summary>
		public void SetDefaultMouseInvert()
		{
			previousInvertMouse = mouseInvertToggle.isOn;
			mouseInvertToggle.isOn = defaultInvertMouse;
			SettingJsonLoader.Loader.SaveValue("MouseInvert", Values.Game.MOUSE_INVERT.ToString());
		}

		public void SetDefaultMouseInvertHorizontal()
		{
			previousInvertMouseHorizontally = mouseInvertHorizontalToggle.isOn;
			mouseInvertHorizontalToggle.isOn = defaultInvertMouseHorizontally;
			SettingJsonLoader.Loader.SaveValue("MouseInvertHorizontal", Values.Game.MOUSE_INVERT_HORIZONTAL.ToString());
		}

		public void SetDefaultMouseAcceleration()
		{
			previousAccelerationMouse = mouseAccelerationToggle.isOn;
			mouseAccelerationToggle.isOn = defaultAccelerationMouse;
			SettingJsonLoader.Loader.SaveValue("MouseAcceleration", Values.Game.MOUSE_ACCELERATION.ToString());
		}

		public void SetDefaultBuildAllOnGrid()
		{
			previousAllOnGrid = buildAllOnGridToggle.isOn;
			buildAllOnGridToggle.isOn = defaultAllOnGrid;
			SettingJsonLoader.Loader.SaveValue("BuildAllOnGrid", Values.Game.BUILD_ALL_ON_GRID.ToString());
		}

		/// <summary>
		/// Uses the same slider-to-value mapping as SetMouseSensitivity. The previous field
		/// receives the stored value that the default replaces.
		/// </summary>
		public void SetDefaultMouseSensitivity()
		{
			previousMouseSensitivity = Values.Game.MOUSE_SENSITIVITY_FPP;
			if (defaultMouseSensitivity < 0.5f)
			{
				Values.Game.MOUSE_SENSITIVITY_FPP = (defaultMouseSensitivity + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
			}
			else
			{
				Values.Game.MOUSE_SENSITIVITY_FPP = ComputeExponentialMouseValue(defaultMouseSensitivity + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
			}
			mouseSensitivitySlider.value = defaultMouseSensitivity;
			SettingJsonLoader.Loader.SaveValue("MouseSensitivity_FPP", Values.Game.MOUSE_SENSITIVITY_FPP.ToString("R"));
		}

		public void SetDefaultMouseSensitivityTPP()
		{
			previousMouseSensitivityTPP = Values.Game.MOUSE_SENSITIVITY_TPP;
			if (defaultMouseSensitivityTPP < 0.5f)
			{
				Values.Game.MOUSE_SENSITIVITY_TPP = (defaultMouseSensitivityTPP + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
			}
			else
			{
				Values.Game.MOUSE_SENSITIVITY_TPP = ComputeExponentialMouseValue(defaultMouseSensitivityTPP + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
			}
			mouseSensitivityTPPSlider.value = defaultMouseSensitivityTPP;
			SettingJsonLoader.Loader.SaveValue("MouseSensitivity_TPP", Values.Game.MOUSE_SENSITIVITY_TPP.ToString("R"));
		}

		public void SetDefaultCraneSensitivity()
		{
			previousCraneSensitivity = Values.Game.CRANE_SENSITIVITY;
			// Same linear mapping as SetCraneSensitivity, so the slider and the stored value agree
			// after the reset.
			Values.Game.CRANE_SENSITIVITY = (defaultCraneSensitivity + 0.02f) * Values.Game.CRANE_SENSITIVITY_MOD;
			craneSensitivitySlider.value = defaultCraneSensitivity;
			SettingJsonLoader.Loader.SaveValue("CraneSensitivity", Values.Game.CRANE_SENSITIVITY.ToString("R"));
		}

		/// <summary>
		/// Values.Game is written before the slider, and the snapshot comes from the slider's value
		/// rather than from Values.Game.
		/// </summary>
		public void SetDefaultFov()
		{
			Values.Game.FOV = defaultFov;
			previousFov = fovSlider.value;
			fovSlider.value = defaultFov;
			// Format "R" writes a round-trippable float, so float.Parse in LoadSettings gets back
			// the same value.
			SettingJsonLoader.Loader.SaveValue("Fov", Values.Game.FOV.ToString("R"));
			OnFovChanged(Values.Game.FOV);
		}

		[Obsolete("TODO: Create an UI toggle and use it here. Remove the temporary serialized field. Remove this attribute.")]
		public void SetDefaultUseHardwareLighting()
		{
			Values.Game.USE_HARDWARE_LIGHTING = defaultUseHardwareLighting;
			previousUseHardwareLighting = useHardwareLightingToggle.isOn;
			useHardwareLightingToggle.isOn = defaultUseHardwareLighting;
			SettingJsonLoader.Loader.SaveValue("HardwareLighting", Values.Game.USE_HARDWARE_LIGHTING.ToString());
			OnUseHardwareLightingChanged(Values.Game.USE_HARDWARE_LIGHTING);
		}

		/// <summary>
		/// The snapshot is taken from the dropdown index (0 = Realistic), and the default is turned
		/// back into an index. Values.Game.MOVEMENT_ACCELERATION is not set here. The save stores
		/// its current value.
		/// </summary>
		public void SetDefaultMovementType()
		{
			if (movementType.value == 0)
			{
				previousMovementType = movementTypeOptions.Realistic;
			}
			else
			{
				previousMovementType = movementTypeOptions.Instant;
			}
			if (defaultMovementType == movementTypeOptions.Realistic)
			{
				movementType.value = 0;
			}
			else
			{
				movementType.value = 1;
			}
			SettingJsonLoader.Loader.SaveValue("movementAcceleration", Values.Game.MOVEMENT_ACCELERATION.ToString());
		}

		public void SetDefaultHeadBobbing()
		{
			previousHeadBobbing = headBobbingToggle.isOn;
			headBobbingToggle.isOn = defaultHeadBobbing;
			SettingJsonLoader.Loader.SaveValue("HeadBobbing", Values.Game.HEAD_BOBBING.ToString());
		}

		public void SetDefaultHoldToUseTool()
		{
			previousHoldtoUseTool = holdToUseToolToggle.isOn;
			holdToUseToolToggle.isOn = defaultHoldToUseTool;
			SettingJsonLoader.Loader.SaveValue("HoldToUseTool", Values.Game.HOLD_TO_USE_TOOL.ToString());
		}

		/// <summary>
		/// Each boolean restore returns early when the value already matches the snapshot, so an
		/// unchanged setting is not saved again. The UI control is not touched; RefreshUI reflects
		/// the result.
		/// </summary>
		public void SetPreviousMouseInvert()
		{
			if (Values.Game.MOUSE_INVERT == previousInvertMouse)
			{
				return;
			}
			Values.Game.MOUSE_INVERT = previousInvertMouse;
			SettingJsonLoader.Loader.SaveValue("MouseInvert", Values.Game.MOUSE_INVERT.ToString());
		}

		public void SetPreviousMouseInvertHorizontal()
		{
			if (Values.Game.MOUSE_INVERT_HORIZONTAL == previousInvertMouseHorizontally)
			{
				return;
			}
			Values.Game.MOUSE_INVERT_HORIZONTAL = previousInvertMouseHorizontally;
			SettingJsonLoader.Loader.SaveValue("MouseInvertHorizontal", Values.Game.MOUSE_INVERT_HORIZONTAL.ToString());
		}

		public void SetPreviousMouseAcceleration()
		{
			if (Values.Game.MOUSE_ACCELERATION == previousAccelerationMouse)
			{
				return;
			}
			Values.Game.MOUSE_ACCELERATION = previousAccelerationMouse;
			SettingJsonLoader.Loader.SaveValue("MouseAcceleration", Values.Game.MOUSE_ACCELERATION.ToString());
		}

		public void SetPreviousBuildAllOnGrid()
		{
			if (Values.Game.BUILD_ALL_ON_GRID == previousAllOnGrid)
			{
				return;
			}
			Values.Game.BUILD_ALL_ON_GRID = previousAllOnGrid;
			SettingJsonLoader.Loader.SaveValue("BuildAllOnGrid", Values.Game.BUILD_ALL_ON_GRID.ToString());
		}

		[Obsolete("TODO: Create an UI toggle and use it here. Remove the temporary serialized field. Remove this attribute.")]
		public void SetPreviousUseHardwareLighting()
		{
			if (Values.Game.USE_HARDWARE_LIGHTING == previousUseHardwareLighting)
			{
				return;
			}
			Values.Game.USE_HARDWARE_LIGHTING = previousUseHardwareLighting;
			SettingJsonLoader.Loader.SaveValue("HardwareLighting", Values.Game.USE_HARDWARE_LIGHTING.ToString());
			OnUseHardwareLightingChanged(Values.Game.USE_HARDWARE_LIGHTING);
		}

		/// <summary>
		/// A stored sensitivity within 0.1 of the snapshot counts as unchanged and is not restored
		/// or saved.
		/// </summary>
		public void SetPreviousMouseSensitivity()
		{
			if (Math.Abs(Values.Game.MOUSE_SENSITIVITY_FPP - previousMouseSensitivity) < 0.1f)
			{
				return;
			}
			if (previousMouseSensitivity < 0.5f)
			{
				Values.Game.MOUSE_SENSITIVITY_FPP = (previousMouseSensitivity + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
			}
			else
			{
				Values.Game.MOUSE_SENSITIVITY_FPP = ComputeExponentialMouseValue(previousMouseSensitivity + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
			}
			// The stored sensitivity ends up equal to the snapshot, which holds a stored value,
			// not a slider position.
			Values.Game.MOUSE_SENSITIVITY_FPP = previousMouseSensitivity;
			SettingJsonLoader.Loader.SaveValue("MouseSensitivity_FPP", Values.Game.MOUSE_SENSITIVITY_FPP.ToString("R"));
		}

		public void SetPreviousMouseSensitivityTPP()
		{
			if (Math.Abs(Values.Game.MOUSE_SENSITIVITY_TPP - previousMouseSensitivityTPP) < 0.1f)
			{
				return;
			}
			if (previousMouseSensitivityTPP < 0.5f)
			{
				Values.Game.MOUSE_SENSITIVITY_TPP = (previousMouseSensitivityTPP + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
			}
			else
			{
				Values.Game.MOUSE_SENSITIVITY_TPP = ComputeExponentialMouseValue(previousMouseSensitivityTPP + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
			}
			Values.Game.MOUSE_SENSITIVITY_TPP = previousMouseSensitivityTPP;
			SettingJsonLoader.Loader.SaveValue("MouseSensitivity_TPP", Values.Game.MOUSE_SENSITIVITY_TPP.ToString("R"));
		}

		public void SetPreviousCraneSensitivity()
		{
			if (Math.Abs(Values.Game.CRANE_SENSITIVITY - previousCraneSensitivity) < 0.1f)
			{
				return;
			}
			Values.Game.CRANE_SENSITIVITY = previousCraneSensitivity;
			SettingJsonLoader.Loader.SaveValue("CraneSensitivity", Values.Game.CRANE_SENSITIVITY.ToString("R"));
		}

		/// <summary>
		/// Unlike the other restores, field of view also moves its slider and raises OnFovChanged,
		/// but only when the difference is at least 0.1 degrees.
		/// </summary>
		public void SetPreviousFov()
		{
			if (Math.Abs(Values.Game.FOV - previousFov) < 0.1f)
			{
				return;
			}
			Values.Game.FOV = previousFov;
			fovSlider.value = previousFov;
			SettingJsonLoader.Loader.SaveValue("Fov", Values.Game.FOV.ToString("R"));
			OnFovChanged(Values.Game.FOV);
		}

		/// <summary>
		/// Always writes and saves, with no equality check. Index and flag are derived from the
		/// same snapshot, so dropdown and Values.Game agree afterward.
		/// </summary>
		public void SetPreviousMovementType()
		{
			movementType.value = previousMovementType == movementTypeOptions.Realistic ? 0 : 1;
			Values.Game.MOVEMENT_ACCELERATION = previousMovementType == movementTypeOptions.Instant ? false : true;
			SettingJsonLoader.Loader.SaveValue("movementAcceleration", Values.Game.MOVEMENT_ACCELERATION.ToString());
		}

		public void SetPreviousHeadBobbing()
		{
			if (Values.Game.HEAD_BOBBING == previousHeadBobbing)
			{
				return;
			}
			Values.Game.HEAD_BOBBING = previousHeadBobbing;
			SettingJsonLoader.Loader.SaveValue("HeadBobbing", Values.Game.HEAD_BOBBING.ToString());
		}

		public void SetPreviousHoldToUseTool()
		{
			if (Values.Game.HOLD_TO_USE_TOOL == previousHoldtoUseTool)
			{
				return;
			}
			Values.Game.HOLD_TO_USE_TOOL = previousHoldtoUseTool;
			SettingJsonLoader.Loader.SaveValue("HoldToUseTool", Values.Game.HOLD_TO_USE_TOOL.ToString());
		}

		/// <summary>
		/// Compares floats exactly, so a difference too small for the 0.1 tolerance in the
		/// SetPrevious* methods still counts as a change here. Movement type is first turned from
		/// the stored flag into the enum so it can be compared with the snapshot.
		/// </summary>
		public bool DidSettingsChange()
		{
			var currentMovementType = Values.Game.MOVEMENT_ACCELERATION == true ? movementTypeOptions.Realistic : movementTypeOptions.Instant;
			return Values.Game.BUILD_ALL_ON_GRID != previousAllOnGrid ||
				Values.Game.USE_HARDWARE_LIGHTING != previousUseHardwareLighting ||
				Values.Game.MOUSE_INVERT != previousInvertMouse ||
				Values.Game.MOUSE_INVERT_HORIZONTAL != previousInvertMouseHorizontally ||
				Values.Game.MOUSE_SENSITIVITY_FPP != previousMouseSensitivity ||
				Values.Game.MOUSE_SENSITIVITY_TPP != previousMouseSensitivityTPP ||
				Values.Game.CRANE_SENSITIVITY != previousCraneSensitivity ||
				Values.Game.FOV != previousFov ||
				currentMovementType != previousMovementType ||
				Values.Game.HEAD_BOBBING != previousHeadBobbing ||
				Values.Game.HOLD_TO_USE_TOOL != previousHoldtoUseTool;
		}

		/// <summary>
		/// The toggle and slider handlers below copy the control's value into Values.Game and save
		/// it immediately, with no confirm step.
		/// </summary>
		public void SetMouseInvert()
		{
			Values.Game.MOUSE_INVERT = mouseInvertToggle.isOn;
			SettingJsonLoader.Loader.SaveValue("MouseInvert", Values.Game.MOUSE_INVERT.ToString());
		}

		public void SetMouseInvertHorizontal()
		{
			Values.Game.MOUSE_INVERT_HORIZONTAL = mouseInvertHorizontalToggle.isOn;
			SettingJsonLoader.Loader.SaveValue("MouseInvertHorizontal", Values.Game.MOUSE_INVERT_HORIZONTAL.ToString());
		}

		public void SetUseHardwareLighting()
		{
			Values.Game.USE_HARDWARE_LIGHTING = useHardwareLightingToggle.isOn;
			SettingJsonLoader.Loader.SaveValue("HardwareLighting", Values.Game.USE_HARDWARE_LIGHTING.ToString());
			OnUseHardwareLightingChanged(Values.Game.USE_HARDWARE_LIGHTING);
		}

		public void SetMouseAcceleration()
		{
			Values.Game.MOUSE_ACCELERATION = mouseAccelerationToggle.isOn;
			SettingJsonLoader.Loader.SaveValue("MouseAcceleration", Values.Game.MOUSE_ACCELERATION.ToString());
		}

		public void SetBuildAllOnGrid()
		{
			Values.Game.BUILD_ALL_ON_GRID = buildAllOnGridToggle.isOn;
			SettingJsonLoader.Loader.SaveValue("BuildAllOnGrid", Values.Game.BUILD_ALL_ON_GRID.ToString());
		}

		/// <summary>
		/// Two-part curve on slider value s: below 0.5 it is linear, (s + 0.02) * MOD; from 0.5 up
		/// it is ((s + 0.02) + 0.3)^6 + 0.24, times MOD. Example: s = 0.49 gives 0.51 * MOD; s =
		/// 0.5 gives 0.82^6 + 0.24 ≈ 0.544 * MOD; s = 1 gives 1.32^6 + 0.24 ≈ 5.5 * MOD.
		/// </summary>
		public void SetMouseSensitivity()
		{
			if (mouseSensitivitySlider.value < 0.5f)
			{
				Values.Game.MOUSE_SENSITIVITY_FPP = (mouseSensitivitySlider.value + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
			}
			else
			{
				Values.Game.MOUSE_SENSITIVITY_FPP = ComputeExponentialMouseValue(mouseSensitivitySlider.value + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
			}
			SettingJsonLoader.Loader.SaveValue("MouseSensitivity_FPP", Values.Game.MOUSE_SENSITIVITY_FPP.ToString("R"));
		}

		public void SetMouseSensitivityTPP()
		{
			if (mouseSensitivityTPPSlider.value < 0.5f)
			{
				Values.Game.MOUSE_SENSITIVITY_TPP = (mouseSensitivityTPPSlider.value + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
			}
			else
			{
				Values.Game.MOUSE_SENSITIVITY_TPP = ComputeExponentialMouseValue(mouseSensitivityTPPSlider.value + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
			}
			SettingJsonLoader.Loader.SaveValue("MouseSensitivity_TPP", Values.Game.MOUSE_SENSITIVITY_TPP.ToString("R"));
		}

		public void SetCraneSensitivity()
		{
			Values.Game.CRANE_SENSITIVITY = (craneSensitivitySlider.value + 0.02f) * Values.Game.CRANE_SENSITIVITY_MOD;
			SettingJsonLoader.Loader.SaveValue("CraneSensitivity", Values.Game.CRANE_SENSITIVITY.ToString("R"));
		}

		/// <summary>
		/// The slider value is taken as degrees with no mapping, then broadcast to OnFovChanged
		/// subscribers.
		/// </summary>
		public void SetFov()
		{
			Values.Game.FOV = fovSlider.value;
			SettingJsonLoader.Loader.SaveValue("Fov", Values.Game.FOV.ToString("R"));
			OnFovChanged(Values.Game.FOV);
		}

		/// <summary>
		/// Clears and rebuilds both options in index order, Realistic then Instant, using the
		/// current language. Adding them in another order would break the index-to-flag mapping in
		/// SetMovementType and RefreshUI.
		/// </summary>
		private void SetupMovementType()
		{
			movementType.options.Clear();
			movementType.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Realistic) });
			movementType.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Instant) });
		}

		public void SetMovementType()
		{
			// Index 0 (Realistic) turns acceleration on; any other index turns it off.
			Values.Game.MOVEMENT_ACCELERATION = movementType.value == 0;
			SettingJsonLoader.Loader.SaveValue("movementAcceleration", Values.Game.MOVEMENT_ACCELERATION.ToString());
		}

		public void SetHeadBobbing()
		{
			Values.Game.HEAD_BOBBING = headBobbingToggle.isOn;
			SettingJsonLoader.Loader.SaveValue("HeadBobbing", Values.Game.HEAD_BOBBING.ToString());
		}

		/// <summary>
		/// Only pushes the stored flag to the camera follow component; it does not read the toggle
		/// or save anything.
		/// </summary>
		public void UpdateHeadBobbing()
		{
			GameControllerSecond.cameraTypeToggler.FollowPosition.SetHeadBoobing(Values.Game.HEAD_BOBBING);
		}

		public void SetHoldToUseTool()
		{
			Values.Game.HOLD_TO_USE_TOOL = holdToUseToolToggle.isOn;
			SettingJsonLoader.Loader.SaveValue("HoldToUseTool", Values.Game.HOLD_TO_USE_TOOL.ToString());
		}

		/// <summary>
		/// Hands out the mouse sensitivity slider as the group's first selectable control.
		/// </summary>
		public Selectable GetFirstSelected()
		{
			return mouseSensitivitySlider;
		}

		/// <summary>
		/// Steep sixth-power curve used for the upper half of the sensitivity slider. Its input is
		/// the slider value plus 0.02.
		/// </summary>
		private float ComputeExponentialMouseValue(float startValue)
		{
			return UnityEngine.Mathf.Pow(startValue + 0.3f, 6f) + 0.24f;
		}

		/// <summary>
		/// Exact inverse of ComputeExponentialMouseValue: subtracts 0.24, takes the sixth root and
		/// subtracts 0.3. Inputs below 0.24 would raise a negative base to 1/6 and give NaN, but
		/// RefreshUI only calls it for ratios of at least about 0.52.
		/// </summary>
		private float ComputeExponentialMouseValueInverse(float startValue)
		{
			return UnityEngine.Mathf.Pow(startValue - 0.24f, 1f / 6f) - 0.3f;
		}

		/// <summary>
		/// Copies all eleven stored values into the snapshot. Movement type is saved as the enum so
		/// DidSettingsChange and SetPreviousMovementType can use it. Calling this again replaces
		/// the earlier snapshot.
		/// </summary>
		public void RememberPreviousSettings()
		{
			previousMouseSensitivity = Values.Game.MOUSE_SENSITIVITY_FPP;
			previousMouseSensitivityTPP = Values.Game.MOUSE_SENSITIVITY_TPP;
			previousCraneSensitivity = Values.Game.CRANE_SENSITIVITY;
			previousFov = Values.Game.FOV;
			previousInvertMouse = Values.Game.MOUSE_INVERT;
			previousInvertMouseHorizontally = Values.Game.MOUSE_INVERT_HORIZONTAL;
			previousAccelerationMouse = Values.Game.MOUSE_ACCELERATION;
			previousMovementType = Values.Game.MOVEMENT_ACCELERATION == true ? movementTypeOptions.Realistic : movementTypeOptions.Instant;
			previousAllOnGrid = Values.Game.BUILD_ALL_ON_GRID;
			previousUseHardwareLighting = Values.Game.USE_HARDWARE_LIGHTING;
			previousHeadBobbing = Values.Game.HEAD_BOBBING;
			previousHoldtoUseTool = Values.Game.HOLD_TO_USE_TOOL;
		}

		/// <summary>
		/// The declaration order sets the values Realistic = 0 and Instant = 1, and these match the
		/// dropdown indices used throughout.
		/// </summary>
		[SerializeField]
		private enum movementTypeOptions
		{
			Realistic,
			Instant
		}
	}
}
