/*
 * Drives the wardrobe colour picker. On enable it shows the suit preview, selects the main colour
 * as target, and enables the protectors button only for the Heavy and X15 suits. Each picked
 * colour tints the preview image, sets the chosen shader property on the shared materials of the
 * player's body and helmet renderers, and is forwarded to ChangeSuitSystem's wardrobe holders.
 * Only the main suit colour is remembered and written to the player profile data on disable.
 */
using Evlemex.OccupyMars.Player;
using PlayerProfile;
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvival;

public class WardrobeUpdater : MonoBehaviour
{
	[SerializeField] private Image colorRepresentationImage;

	[SerializeField] private Button playerColor;
	[SerializeField] private Button playerProtectors;
	// Color for the players suit
	const string PLAYER_COLOR = "_PlayerColor";

	// Second color for player protectors (Pads..)
	const string PLAYER_COLOR_PROTECTORS = "_PlayerColorProtectors";

	SkinnedMeshRenderer currentRenderer;
	SkinnedMeshRenderer currentHelmRenderer;

	string currentSettingString;
	Color lastSuitColor;

	int currentSetting = 0;

	public void OnEnable()
	{
		PlayerProfileData playerProfileData = PlayerProfileDataLoader.GetPlayerProfileData();

		currentRenderer = MonoSingleton<ChangeSuitSystem>.Instance.ActorProfileUpdater.SourceskinnedMeshRenderer;
		currentHelmRenderer = MonoSingleton<ChangeSuitSystem>.Instance.ActorProfileUpdater.SourceskinnedMeshRendererHelmet;

		MonoSingleton<SuitModelPreview>.Instance.SuitModelPreviewGameObject.SetActive(true);

		// Resets the toggles so the main colour target is selected each time the panel opens.
		if (playerProtectors.GetComponentInChildren<Toggle>().isOn)
		{
			playerProtectors.GetComponentInChildren<Toggle>().isOn = false;
			playerColor.GetComponentInChildren<Toggle>().isOn = true;
		}

		playerColor.interactable = true;
		currentSettingString = PLAYER_COLOR;
		currentSetting = 0;

		playerProtectors.interactable = MonoSingleton<ChangeSuitSystem>.Instance.SuitProfile == SuitProfile.Heavy || MonoSingleton<ChangeSuitSystem>.Instance.SuitProfile == SuitProfile.X15;

		lastSuitColor = playerProfileData.playerSuitColor;
	}

	/// <summary>
	/// Values other than 0 or 1 leave the current target unchanged.
	/// </summary>
	public void ChangeTargetTexture(int currentSetting)
	{

		switch (currentSetting)
		{
			case 0:
				currentSettingString = PLAYER_COLOR;
				this.currentSetting = 0;
				break;
			case 1:
				currentSettingString = PLAYER_COLOR_PROTECTORS;
				this.currentSetting = 1;
				break;
		}
	}

	public void OnColorChanged(Color newColor)
	{
		SetImageRepresentationColor(newColor);
		SetTextureColor(newColor);
		UpdateWardrobeSuits(newColor);

		if (currentSettingString == PLAYER_COLOR)
		{
			lastSuitColor = newColor;
		}
	}

	private void SetImageRepresentationColor(Color newColor)
	{
		colorRepresentationImage.color = newColor;
	}

	private void SetTextureColor(Color newColor)
	{
		// Shared materials are changed, so every renderer using them takes the colour; empty
		// material slots are skipped.
		foreach (Material material in currentRenderer.sharedMaterials)
		{
			if (material)
				material.SetColor(currentSettingString, newColor);
		}
		foreach (Material material in currentHelmRenderer.sharedMaterials)
		{
			if (material)
				material.SetColor(currentSettingString, newColor);
		}
	}

	private void UpdateWardrobeSuits(Color color)
	{
		// Setting 0 updates the main colour on all holders; any other value updates the side
		// colour through the first holder.
		if (currentSetting == 0)
		{
			MonoSingleton<ChangeSuitSystem>.Instance.UpdateWardrobeSuitsMainColor(color);
		}
		else
		{
			MonoSingleton<ChangeSuitSystem>.Instance.UpdateWardrobeSuitsSideColor(color);
		}
	}

	public void OnDisable()
	{
		PlayerProfileData playerProfileData = PlayerProfileDataLoader.GetPlayerProfileData();
		// Only the main colour is saved; a protectors colour picked in this session is not stored
		// here.
		playerProfileData.playerSuitColor = lastSuitColor;

		PlayerProfileDataLoader.SavePlayerData(playerProfileData);
		MonoSingleton<SuitModelPreview>.Instance.SuitModelPreviewGameObject.SetActive(false);
	}
}
