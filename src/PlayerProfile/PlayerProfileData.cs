/*
 * Holds a player's avatar choices (name, sex, head, hair, beard, colour, age and physique indices,
 * suit, patch texture and a kickstarter flag) in a ScriptableObject. The three plain classes below
 * are older save shapes for EasySave V7, V8 and V9, each one field richer than the last. Their
 * constructors convert a current profile into each older shape. That conversion renames the head,
 * hair and beard indices and leaves out whatever fields the older version lacked.
 */
using UnityEngine;
using UMA;

namespace PlayerProfile
{
    // OBECNY PROFIL - ES2_V10
	#region OBECNY PROFIL - ES2_V10
    public class PlayerProfileData : ScriptableObject
    {	
		public string profileName;
		public PlayerAvatarSex playerAvatarSex;
		public int playerHeadIndex, playerHairIndex, playerBeardIndex;
		public Color playerSuitColor;

		/// <summary>
		/// Hair, eye and skin colours are stored as indices into a choice list, while the suit
		/// colour above is stored as a full Color value.
		/// </summary>
		public int playerHairColorIndex, playerEyeColorIndex, playerSkinColorIndex;
		public int playerAgeIndex, playerPhysiqueIndex;
		public Texture2D playerPatch;
		public int playerSuit;
		public bool isKickstarter;

		/// <summary>
		/// Leaves every field at its default: null name and patch, zero indices, a zero Color and
		/// false.
		/// </summary>
		public PlayerProfileData() { }

		/// <summary>
		/// Copies field by field, so any field added to the class must also be added here or copies
		/// silently lose it. playerPatch is a reference type, so the copy shares the same Texture2D
		/// rather than duplicating it.
		/// </summary>
		public PlayerProfileData(PlayerProfileData dataToCopy)
		{
			profileName = dataToCopy.profileName;
			playerAvatarSex = dataToCopy.playerAvatarSex;
			playerHeadIndex = dataToCopy.playerHeadIndex;
			playerHairIndex = dataToCopy.playerHairIndex;
			playerBeardIndex = dataToCopy.playerBeardIndex;
			playerSuitColor = dataToCopy.playerSuitColor;
			playerHairColorIndex = dataToCopy.playerHairColorIndex;
			playerEyeColorIndex = dataToCopy.playerEyeColorIndex;
			playerSkinColorIndex = dataToCopy.playerSkinColorIndex;
			playerAgeIndex = dataToCopy.playerAgeIndex;
			playerPhysiqueIndex = dataToCopy.playerPhysiqueIndex;
			playerPatch = dataToCopy.playerPatch;
			playerSuit = dataToCopy.playerSuit;
			isKickstarter = dataToCopy.isKickstarter;
		}
	}
	#endregion
    // WERSJE STARSZE: ES2_V7, ES2_V8, ES2_V9
	#region WERSJE STARSZE: ES2_V7, ES2_V8, ES2_V9
    /// <summary>
	/// Used for loading save data from EasySave V7
	/// </summary>
	public class PlayerProfileDataES2_V7
	{
		public string profileName;
		public PlayerAvatarSex playerAvatarSex;
		/// <summary>
		/// Head, hair and beard indices use shorter names here than in PlayerProfileData (headIndex
		/// for playerHeadIndex and so on), and the constructor below maps between them.
		/// </summary>
		public int headIndex;
		public Color playerSuitColor;
		public int playerHairColorIndex;
		public Texture2D playerPatch;
		public int playerSuit;
		public int hairIndex;
		public int beardIndex;
		public int playerEyeColorIndex;
		public int playerSkinColorIndex;
		public int playerAgeIndex;

		/// <summary>
		/// Empty constructor, so a V7 object built this way has all fields at their defaults.
		/// </summary>
		public PlayerProfileDataES2_V7()
		{

		}

		/// <summary>
		/// Builds the V7 shape from a current profile; playerPhysiqueIndex and isKickstarter have
		/// no slot here and are dropped.
		/// </summary>
		public PlayerProfileDataES2_V7(PlayerProfileData savedData)
		{
			profileName = savedData.profileName;
			playerAvatarSex = savedData.playerAvatarSex;
			headIndex = savedData.playerHeadIndex;
			playerSuitColor = savedData.playerSuitColor;
			playerPatch = savedData.playerPatch;
			playerHairColorIndex = savedData.playerHairColorIndex;
			playerSuit = savedData.playerSuit;
			hairIndex = savedData.playerHairIndex;
			beardIndex = savedData.playerBeardIndex;
			playerEyeColorIndex = savedData.playerEyeColorIndex;
			playerSkinColorIndex = savedData.playerSkinColorIndex;
			playerAgeIndex = savedData.playerAgeIndex;
		}
	}
	
	/// <summary>
	/// Used for loading save data from EasySave V8
	/// </summary>
	public class PlayerProfileDataES2_V8
	{
		public string profileName;
		public PlayerAvatarSex playerAvatarSex;
		public int headIndex;
		public Color playerSuitColor;
		public int playerHairColorIndex;
		public Texture2D playerPatch;
		public int playerSuit;
		public int hairIndex;
		public int beardIndex;
		public int playerEyeColorIndex;
		public int playerSkinColorIndex;
		public int playerAgeIndex;
		/// <summary>
		/// The only field V8 adds over the V7 shape.
		/// </summary>
		public int playerPhysiqueIndex;

		public PlayerProfileDataES2_V8()
		{

		}

		/// <summary>
		/// Same mapping as V7 plus the physique index; isKickstarter still has no slot and is
		/// dropped.
		/// </summary>
		public PlayerProfileDataES2_V8(PlayerProfileData savedData)
		{
			profileName = savedData.profileName;
			playerAvatarSex = savedData.playerAvatarSex;
			headIndex = savedData.playerHeadIndex;
			playerSuitColor = savedData.playerSuitColor;
			playerPatch = savedData.playerPatch;
			playerHairColorIndex = savedData.playerHairColorIndex;
			playerSuit = savedData.playerSuit;
			hairIndex = savedData.playerHairIndex;
			beardIndex = savedData.playerBeardIndex;
			playerEyeColorIndex = savedData.playerEyeColorIndex;
			playerSkinColorIndex = savedData.playerSkinColorIndex;
			playerAgeIndex = savedData.playerAgeIndex;
			playerPhysiqueIndex = savedData.playerPhysiqueIndex;
		}
	}
	
	/// <summary>
	/// Used for loading save data from EasySave V9
	/// </summary>
	public class PlayerProfileDataES2_V9
	{
		public string profileName;
		public PlayerAvatarSex playerAvatarSex;
		public int headIndex;
		public Color playerSuitColor;
		public int playerHairColorIndex;
		public Texture2D playerPatch;
		public int playerSuit;
		public int hairIndex;
		public int beardIndex;
		public int playerEyeColorIndex;
		public int playerSkinColorIndex;
		public int playerAgeIndex;
		public int playerPhysiqueIndex;
		/// <summary>
		/// V9 adds the kickstarter flag under a different name than
		/// PlayerProfileData.isKickstarter.
		/// </summary>
		public bool playerKickstarterActive;

		public PlayerProfileDataES2_V9()
		{

		}

		public PlayerProfileDataES2_V9(PlayerProfileData savedData)
		{
			profileName = savedData.profileName;
			playerAvatarSex = savedData.playerAvatarSex;
			headIndex = savedData.playerHeadIndex;
			playerSuitColor = savedData.playerSuitColor;
			playerPatch = savedData.playerPatch;
			playerHairColorIndex = savedData.playerHairColorIndex;
			playerSuit = savedData.playerSuit;
			hairIndex = savedData.playerHairIndex;
			beardIndex = savedData.playerBeardIndex;
			playerEyeColorIndex = savedData.playerEyeColorIndex;
			playerSkinColorIndex = savedData.playerSkinColorIndex;
			playerAgeIndex = savedData.playerAgeIndex;
			playerPhysiqueIndex = savedData.playerPhysiqueIndex;
			// The one renamed mapping V9 adds: isKickstarter is stored as playerKickstarterActive.
			playerKickstarterActive = savedData.isKickstarter;
		}
	}
	#endregion
}
