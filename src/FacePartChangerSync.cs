/*
 * Keeps a networked avatar's head, hair and beard choices and their looks in step across all
 * players using Mirror. Each public command runs on the server. There it checks indices, updates
 * the synced sex and part indices, and then calls a client RPC that changes the GameObjects,
 * materials and blend shapes on every client. The Current* properties pick a part from the parts
 * data by the stored sex and index, so those two values must agree before any RPC reads them. When
 * no stored index is usable, the turn-off RPCs ask the parts data for the active part, and the
 * owning client reports its index back to the server.
 */
using System.Collections.Generic;
using System.Linq;
using PlayerProfile;
using UnityEngine;
using Mirror;

public class FacePartChangerSync: NetworkBehaviour
{
	/// <summary>
	/// Uniform scale the head takes while a balaclava is shown, (0.95, 0.95, 0.95); hiding the
	/// balaclava resets it to one.
	/// </summary>
	private Vector3 headScaleInHelmet =Vector3.one * 0.95f;

    [SerializeField]
    private GameObject headTransform;

    [SerializeField]
    private List<Color> hairColors;

    [SerializeField]
    private List<Color> eyeColors;

    [SerializeField]
    private List<Color> skinColors;

    [SerializeField]
    private FacePartsChanger.FacesPartsData avatarHeads;

    [SerializeField]
    private FacePartsChanger.HairsPartsData avatarHairs;

    [SerializeField]
    private FacePartsChanger.BeardsPartsData avatarBeards;

    [SerializeField]
    private Transform headScaleObject;

    /// <summary>
    /// Shader property names written by the hair and beard color RPCs.
    /// </summary>
    private const string playerHairColorVarName = "_HairColor";
    private const string playerBeardColorVarName = "_Beard_Color";

    /// <summary>
    /// Synced from server to clients; it selects which sex list every Current* property reads.
    /// </summary>
    [SerializeField][SyncVar]
    private PlayerAvatarSex playerAvatarSex;  

    /// <summary>
    /// -1 means no head has been picked yet. IsIndexInRange rejects it, so any check must run
    /// before CurrentHead is read.
    /// </summary>
    [SyncVar][SerializeField]
    private int currentHeadIndex = -1;

    /// <summary>
    /// Indexes the current sex's head list by the stored index, so it only works while
    /// currentHeadIndex lies inside that list. Readers that may see an unset index test
    /// IsIndexInRange first, as TurnOffOldHeadRPC does.
    /// </summary>
    private GameObject CurrentHead
    => avatarHeads.GetHead(playerAvatarSex)[currentHeadIndex];



    private GameObject CurrentHair
	    => avatarHairs.GetHair(playerAvatarSex)[currentHairIndex];
				
				
    /// <summary>
    /// Same -1 rule as currentHeadIndex, for the hair list of the current sex.
    /// </summary>
    [SyncVar][SerializeField]
    private int currentHairIndex = -1;

    private GameObject CurrentBeard
    => avatarBeards.GetBeard(playerAvatarSex)[currentBeardIndex];

    [SyncVar][SerializeField]
    private int currentBeardIndex = -1;

    /// <summary>
    /// The server relays the show or hide flag, and each client toggles whatever head its own
    /// currentHeadIndex points at.
    /// </summary>
    [Command]
    public void CmdToggleDisplayHead(bool isOn)
    { 
	    ToggleDisplayHeadRPC(isOn);
    }
    
    [ClientRpc]
    void ToggleDisplayHeadRPC(bool isOn)
    {
        CurrentHead.SetActive(isOn);
    }

    /// <summary>
    /// The head, hair and beard variants of this toggle all switch the same headTransform object.
    /// </summary>
    [Command]
    public void CmdToggleHeadTransformActiveStatus(bool newHeadTransformState)
    => ToggleHeadTransformActiveStatusRPC(newHeadTransformState);

    [ClientRpc]
    void ToggleHeadTransformActiveStatusRPC(bool newHeadTransformState)
    => headTransform.SetActive(newHeadTransformState);


    [Command]
    public void CmdTurnOffOldHead()
    => TurnOffOldHeadRPC();

    [ClientRpc]
    void TurnOffOldHeadRPC()
    {
        // An out-of-range index or a null slot means no head is known for the stored index. In that case the parts data
        // looks up the active head and passes its index to the callback.
        if (!IsIndexInRange(avatarHeads.GetHead(playerAvatarSex), currentHeadIndex) || CurrentHead == null)
        {
            avatarHeads.GetCurrentlyActiveHeadByIndex(TryFindAndDeactivateOldFace);
            return;
        }

        // Thanks to the short-circuit in the check above, CurrentHead is only read once the index
        // is known to be in range.
        CurrentHead.SetActive(false);
    }

    /// <summary>
    /// Runs on every client as the callback from the parts data, but only the owning client goes
    /// on, so the server gets one report. It sends the found index to the server and hides that
    /// head locally; for example, a found index of 2 becomes currentHeadIndex 2 once the server's
    /// range check passes.
    /// </summary>
    public void TryFindAndDeactivateOldFace(int startingHeadIndex)
	{
        if (!isOwned)
            return;

        CmdFindAndDeactivateOldFace(startingHeadIndex);
        avatarHeads.GetHead(playerAvatarSex)[startingHeadIndex].SetActive(false);
    }

    /// <summary>
    /// Checks the index against the server's current sex list before storing it, so an out-of-range
    /// report leaves the SyncVar unchanged.
    /// </summary>
    [Command]
    void CmdFindAndDeactivateOldFace(int startingHeadIndex)
    {
        if (!IsIndexInRange(avatarHeads.GetHead(playerAvatarSex), startingHeadIndex))
            return;

        currentHeadIndex = startingHeadIndex;
    }

    /// <summary>
    /// The index is checked against the requested sex's list, not the stored one, because the sex
    /// may change with this call. A failed check returns before sex or index are touched; for
    /// example, switching to Female with index 4 needs at least five female heads.
    /// </summary>
    [Command]
    public void CmdActivateHead(int headIndex, PlayerAvatarSex playerSex, bool shouldBeShown)
    {
        if (!IsIndexInRange(avatarHeads.GetHead(playerSex), headIndex))
            return;

        ChangeSexIfNeeded(playerSex);
        currentHeadIndex = headIndex;
        ActivateHeadRPC(headIndex, playerSex, shouldBeShown);
    }   
    
    [ClientRpc]
    void ActivateHeadRPC(int headIndex, PlayerAvatarSex playerSex, bool shouldBeShown)
    {
        // This sets the local copies as well, so that CurrentHead here and in the RPCs after it
        // picks the new head even if the SyncVar updates have not reached this client yet.
        ChangeSexIfNeeded(playerSex);
        currentHeadIndex = headIndex;
        CurrentHead.SetActive(shouldBeShown);
    }


    
    [Command]
    public void CmdUpdateHairColor(Color hairColorToChange)=> UpdateHairColorRPC(hairColorToChange);
    

    [ClientRpc]
    void UpdateHairColorRPC(Color hairColorToChange)
    {
        // Every material on the first SkinnedMeshRenderer under the hair gets the color, and null
        // slots are skipped. Unity's materials accessor gives this renderer its own material
        // copies, so the change stays on this avatar.
        foreach (var material in CurrentHair.GetComponentInChildren<SkinnedMeshRenderer>().materials)
        {
            if (material == null)
                continue;

            material.SetColor(playerHairColorVarName, hairColorToChange);
        }
    }

    
    [Command]
    public void CmdUpdateBeardColor(Color hairColorToChange)=> UpdateBeardColorRPC(hairColorToChange);
    

    /// <summary>
    /// Only the first material of the beard's first SkinnedMeshRenderer is recolored.
    /// </summary>
    [ClientRpc]
    void UpdateBeardColorRPC(Color hairColorToChange)
    => CurrentBeard.GetComponentInChildren<SkinnedMeshRenderer>().material.SetColor(playerBeardColorVarName, hairColorToChange);


    /// <summary>
    /// Stores the sex on the server and relays the color. The RPC sets the sex again locally, so
    /// the head lookup uses that sex even before the SyncVar arrives.
    /// </summary>
    [Command]
    public void UpdateEyesColor(Color eyesColorToChange, PlayerAvatarSex playerSex)
    {
        ChangeSexIfNeeded(playerSex);
        UpdateEyesColorRPC(eyesColorToChange, playerSex);
    }


    [ClientRpc]
    void UpdateEyesColorRPC(Color eyesColorToChange, PlayerAvatarSex playerSex)
    {
        ChangeSexIfNeeded(playerSex);

        SkinnedMeshRenderer material;

        // The eye renderer's child position depends on sex: child 2 on female heads, child 1 on
        // male heads. Both the inner and outer eye colors get the same value on its first
        // material.
        if (playerSex == PlayerAvatarSex.Female)
        {
            material = CurrentHead.transform.GetChild(2).GetComponent<SkinnedMeshRenderer>();
        }
        else
        {
            material = CurrentHead.transform.GetChild(1).GetComponent<SkinnedMeshRenderer>();
        }

        material.materials[0].SetColor("_Color_Inside", eyesColorToChange);
        material.materials[0].SetColor("_Color_Outside", eyesColorToChange);
    }

    [Command]
    public void CmdUpdateSkinColor(Color skinColorToChange, PlayerAvatarSex playerSex)
    {
        ChangeSexIfNeeded(playerSex);
        UpdateSkinColorRPC(skinColorToChange, playerSex);
    }

    [ClientRpc]
    void UpdateSkinColorRPC(Color skinColorToChange, PlayerAvatarSex playerSex)
    {
        ChangeSexIfNeeded(playerSex);

        SkinnedMeshRenderer material;

        // Skin sits one child earlier than the eyes: child 1 on female heads, child 0 on male
        // heads.
        if (playerSex == PlayerAvatarSex.Female)
        {
            material = CurrentHead.transform.GetChild(1).GetComponent<SkinnedMeshRenderer>();
        }
        else
        {
            material = CurrentHead.transform.GetChild(0).GetComponent<SkinnedMeshRenderer>();
        }

        material.material.SetColor("_color", skinColorToChange);
    }

    [Command]
    public void CmdUpdateAge(int ageToChange, PlayerAvatarSex playerSex) => UpdateAgeRPC(ageToChange, playerSex);

    [ClientRpc]
    void UpdateAgeRPC(int ageToChange, PlayerAvatarSex playerSex)
    {
        ChangeSexIfNeeded(playerSex);

        SkinnedMeshRenderer material;

        if (playerSex == PlayerAvatarSex.Female)
        {
            material = CurrentHead.transform.GetChild(1).GetComponent<SkinnedMeshRenderer>();
        }
        else
        {
            material = CurrentHead.transform.GetChild(0).GetComponent<SkinnedMeshRenderer>();
        }

        // The age is scaled by a tenth before it reaches the shader; for example, age 5 gives an
        // _Aging value of 0.5, and age 10 gives 1.
        float ageToUpdateIn = ageToChange * 0.1f;

        material.material.SetFloat("_Aging",ageToUpdateIn);
    }




    #region Hair

    [Command]
    public void CmdToggleDisplayHair(bool isOn) => ToggleDisplayHairRPC(isOn);

    [ClientRpc]
    void ToggleDisplayHairRPC(bool isOn)
    => CurrentHair.SetActive(isOn);


    [Command]
    public void CmdToggleHairTransformActiveStatus(bool newHairTransformState)
    => ToggleHairTransformActiveStatusRPC(newHairTransformState);

    [ClientRpc]
    void ToggleHairTransformActiveStatusRPC(bool newHairTransformState)
    => headTransform.SetActive(newHairTransformState);


    [Command]
    public void CmdTurnOffOldHair()
    => TurnOffOldHairRPC();

    /// <summary>
    /// Same fallback as TurnOffOldHeadRPC, using the hair list and the hair index.
    /// </summary>
    [ClientRpc]
    void TurnOffOldHairRPC()
    {
        if (!IsIndexInRange(avatarHairs.GetHair(playerAvatarSex), currentHairIndex) || CurrentHair == null)
        {
            avatarHairs.GetCurrentlyActiveHairByIndex(TryFindAndDeactivateOldHair);
            return;
        }

        CurrentHair.SetActive(false);
    }

    /// <summary>
    /// Owner-only callback like TryFindAndDeactivateOldFace: it reports the found hair index to the
    /// server and hides that hair locally.
    /// </summary>
    void TryFindAndDeactivateOldHair(int startingHairIndex)
	{
        if (!isOwned)
            return;

        CmdFindAndDeactivateOldHair(startingHairIndex);
        avatarHairs.GetHair(playerAvatarSex)[startingHairIndex].SetActive(false);
    }

    /// <summary>
    /// On the server this sets the SyncVar. Inside an RPC it sets only this client's copy until the
    /// next sync arrives. It returns early when the sex already matches.
    /// </summary>
    void ChangeSexIfNeeded(PlayerAvatarSex playerSex)
    {
        if (this.playerAvatarSex == playerSex)
            return;

        playerAvatarSex = playerSex;
    }

    /// <summary>
    /// False for a null list or an index outside 0 to Count-1; for example, with three parts,
    /// indices 0 to 2 pass, while the initial -1 and 3 fail.
    /// </summary>
    private static bool IsIndexInRange<T>(IEnumerable<T> parts, int index)
        => parts != null && index >= 0 && index < parts.Count();

    [Command]
    void CmdFindAndDeactivateOldHair(int startingHairIndex)
    {
        if (!IsIndexInRange(avatarHairs.GetHair(playerAvatarSex), startingHairIndex))
            return;

        currentHairIndex = startingHairIndex;
    }

    [Command]
    public void CmdActivateHair(int index, PlayerAvatarSex playerSex, bool shouldBeShown)
    {
        if (!IsIndexInRange(avatarHairs.GetHair(playerSex), index))
            return;

        ChangeSexIfNeeded(playerSex);
        currentHairIndex = index;
        ActivateHairRPC(index, playerSex, shouldBeShown);
    }

    /// <summary>
    /// Looks up the part by the passed sex and index instead of currentHairIndex, so it works
    /// before the synced hair index reaches this client.
    /// </summary>
    [ClientRpc]
    void ActivateHairRPC(int index, PlayerAvatarSex playerSex, bool shouldBeShown)
    => avatarHairs.GetHair(playerSex)[index].SetActive(shouldBeShown); 

    /// <summary>
    /// This and CmdAdjustHair set a blend shape weight on the first SkinnedMeshRenderer under the
    /// current hair. The server only checks that it has a current hair, and the int weight is
    /// widened to a float by the renderer call.
    /// </summary>
    [Command]
    public void CmdAdjustHairInHelmet(int index, int value)
    {
        if (CurrentHair == null)
            return;

        AdjustHairInHelmetRPC(index, value);
    }


    [ClientRpc]
    void AdjustHairInHelmetRPC(int index, int value)
    => CurrentHair.GetComponentInChildren<SkinnedMeshRenderer>().SetBlendShapeWeight(index, value);

    [Command]
    public void CmdAdjustHair(int index, int value)
    {
        if (CurrentHair == null)
            return;

        AdjustHairRPC(index, value);
    }

    [ClientRpc]
    void AdjustHairRPC(int i, int value)
    => CurrentHair.GetComponentInChildren<SkinnedMeshRenderer>().SetBlendShapeWeight(i, value);

    /// <summary>
    /// Takes a float weight and has no server-side null check, unlike the two int variants above.
    /// </summary>
    [Command]
    public void CmdAdjustHairOnHelmetRemoveSmooth(int i, float value) => AdjustHairOnHelmetRemoveSmoothRPC(i, value);

    [ClientRpc]
    void AdjustHairOnHelmetRemoveSmoothRPC(int i, float value)
    => CurrentHair.GetComponentInChildren<SkinnedMeshRenderer>().SetBlendShapeWeight(i, value);

    [Command]
    public void CmdChangeBalaclavaStateIfExists(bool setBalaclavaActive)
    {
        if (CurrentHead == null)
            return;

        ChangeBalaclavaStateIfExistsRPC(setBalaclavaActive);
    }

    [ClientRpc]
    void ChangeBalaclavaStateIfExistsRPC(bool setBalaclavaActive)
    {
        SkinnedMeshRenderer skinnedMeshRenderer = CurrentHead.transform.GetChild(0).GetComponent<SkinnedMeshRenderer>();

        // The balaclava is found only by its name on child 0. Showing it hides the current hair,
        // and hiding it shows the hair again if the head is shown.
        if (skinnedMeshRenderer.gameObject.name.Contains("Balaclava"))
        {
            skinnedMeshRenderer.gameObject.SetActive(setBalaclavaActive);
            CurrentHair.SetActive(!setBalaclavaActive && CurrentHead.activeSelf);
        }


        // The head scale changes whenever the scale object is set, even when child 0 is not a
        // balaclava.
        if (headScaleObject != null)
        {
            headScaleObject.localScale = setBalaclavaActive ? headScaleInHelmet : Vector3.one;
        }
    }

    #endregion

    #region Beard

    [Command]
    public void CmdToggleDisplayBeard(bool isOn) => ToggleDisplayBeardRPC(isOn);

    [ClientRpc]
    void ToggleDisplayBeardRPC(bool isOn)
    => CurrentBeard.SetActive(isOn);


    [Command]
    public void CmdToggleBeardTransformActiveStatus(bool newBeardTransformState)
    => ToggleBeardTransformActiveStatusRPC(newBeardTransformState);

    [ClientRpc]
    void ToggleBeardTransformActiveStatusRPC(bool newBeardTransformState)
    => headTransform.SetActive(newBeardTransformState);


    [Command]
    public void CmdTurnOffOldBeard()
    => TurnOffOldBeardRPC();

    [ClientRpc]
    void TurnOffOldBeardRPC()
    {
        // Same fallback as the head and hair versions, using the beard list and the beard index.
        if (!IsIndexInRange(avatarBeards.GetBeard(playerAvatarSex), currentBeardIndex) || CurrentBeard == null)
        {
            avatarBeards.GetCurrentlyActiveBeardByIndex(TryFindAndDeactivateOldBeard);
            return;
        }

        CurrentBeard.SetActive(false);
    }

    void TryFindAndDeactivateOldBeard(int startingBeardIndex)
	{
        if (!isOwned)
            return;

        CmdFindAndDeactivateOldBeard(startingBeardIndex);
        avatarBeards.GetBeard(playerAvatarSex)[startingBeardIndex].SetActive(false);
    }

    [Command]
    void CmdFindAndDeactivateOldBeard(int startingBeardIndex)
    {
        if (!IsIndexInRange(avatarBeards.GetBeard(playerAvatarSex), startingBeardIndex))
            return;

        currentBeardIndex = startingBeardIndex;
    }


    /// <summary>
    /// Same check-then-store order as CmdActivateHead, applied to the beard list of the requested
    /// sex.
    /// </summary>
    [Command]
    public void CmdActivateBeard(int index, PlayerAvatarSex playerSex, bool shouldBeShown)
    {
        if (!IsIndexInRange(avatarBeards.GetBeard(playerSex), index))
            return;

        ChangeSexIfNeeded(playerSex);
        currentBeardIndex = index;
        ActivateBeardRPC(index, playerSex, shouldBeShown);
    }

    [ClientRpc]
    void ActivateBeardRPC(int index, PlayerAvatarSex playerSex, bool shouldBeShown)
    => avatarBeards.GetBeard(playerSex)[index].SetActive(shouldBeShown); 

    [Command]
    public void CmdAdjustBeard(int i, float value)
    {
        // The female list's first beard stands for "no beard" for both sexes; when the current
        // beard is that object, no blend shape change is sent.
        bool isCurrentBeardEmpty = CurrentBeard == avatarBeards.GetBeard(PlayerAvatarSex.Female)[0];

        if (isCurrentBeardEmpty)
            return;

        AdjustBeardRPC(i, value);
    }

    [ClientRpc]
    void AdjustBeardRPC(int i, float value)
    => CurrentBeard.GetComponentInChildren<SkinnedMeshRenderer>().SetBlendShapeWeight(i, value);

    #endregion
}
